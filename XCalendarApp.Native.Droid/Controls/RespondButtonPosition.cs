/*
 * Enumerates three positions, Left, Middle and Right, with values zero to two.
 */
namespace Controls
{
    public enum RespondButtonPosition
    {
        Left,
        Middle,
        Right
    }
}
