<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Test.aspx.cs" Inherits="InfoAPI.Test" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Test</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
