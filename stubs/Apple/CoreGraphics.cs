// Stands in for CoreGraphics' CGRect (macOS): a rectangle's origin and size.
namespace CoreGraphics;

public struct CGRect
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
}
