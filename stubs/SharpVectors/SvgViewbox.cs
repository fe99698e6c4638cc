// Stand-in for SharpVectors' SvgViewbox (SVG drawing), which no registry here serves. The pages
// place it without setting a picture, so it is a plain Viewbox.
using System.Windows.Controls;

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
    }
}
