<%@ Page Language="C#" AutoEventWireup="true" Inherits="EjExportPdf" %>
