<%@ Application Inherits="d1.MvcApplication" Language="C#" %>
