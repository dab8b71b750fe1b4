// The reader kinds that Module1.GetFileTypeByFilename tells apart by extension.
internal enum FILETYPE
{
    FILE_UNKOWN,
    FILE_MRSID,
    FILE_TIF,
    FILE_ECW
}
