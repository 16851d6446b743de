<%@ Application Codebehind="Global.asax.cs" Inherits="SOLLALIO.Galileo.WebAPI.WebApiApplication" Language="C#" %>
