/*
 * Kinds of file the code tells apart: a plain file or an image.
 */
namespace Evolution.Common
{
    public enum FileType
    {
        File,
        Image
    }
}
