/*
 * Describes a view's cell span in rows and columns plus its margin.
 */
namespace Controls;

public struct ViewPosition
{
    public short StartRow;
    public short StartColumn;
    public short EndRow;
    public short EndColumn;
    public ViewMargin Margin;
}
