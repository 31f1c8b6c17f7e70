/*
 * Supported document file types numbered from zero; Null comes first, so it is the default value.
 */
namespace Peltezo.Naturdata.Domain
{
    public enum DocumentSupportedFileType
    {
        Null,
        Doc,
        Pdf,
        Rtf,
        Wri,
        Bmp,
        Jpg,
        Tif,
        Xls,
        Wor,
        Txt,
        Png,
        Odt,
        Xml,
        Gif
    }
}
