using System.Runtime.Serialization;
using System.ServiceModel;

namespace InfoAPI
{
    [ServiceContract]
    public interface IInfoAPI
    {

        [OperationContract]
        string Execute(string streamdata);

        [OperationContract]
        CompositeType GetDataUsingDataContract(CompositeType composite);
    }


    // Use a data contract as illustrated in the sample below to add composite types to service operations.
    [DataContract]
    public class CompositeType
    {
        /// <summary>
        /// The serializer skips field initializers, so these defaults apply only to instances
        /// created in code.
        /// </summary>
        bool boolValue = true;
        string stringValue = "Hello ";

        [DataMember]
        public bool BoolValue
        {
            get { return boolValue; }
            set { boolValue = value; }
        }

        [DataMember]
        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }
    }
}
