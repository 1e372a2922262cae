// Plain stand-in for Telerik UI for WPF: maps its XAML namespace onto the stand-in's controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
