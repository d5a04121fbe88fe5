/*
 * Holds start and end rows and columns as shorts, plus a margin.
 */
namespace Controls
{
    struct ViewPosition
    {
        public short StartRow;
        public short StartColumn;
        public short EndRow;
        public short EndColumn;
        public ViewMargin Margin;
    }
}
