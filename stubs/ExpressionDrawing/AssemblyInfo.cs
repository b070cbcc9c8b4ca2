// Stand-in for Microsoft.Expression.Drawing (the Expression Blend drawing library): maps its XML
// namespace, which the player's XAML uses as xmlns:ed, to the shapes of this assembly.

using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "ExpressionDrawing")]
