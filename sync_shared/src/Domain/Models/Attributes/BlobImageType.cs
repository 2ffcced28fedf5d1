namespace sync_shared.Domain.Models.Attributes
{
    /// <summary>
    /// The first member, BLOB_UNKOWN, is the value 0 and is what an unset field holds.
    /// </summary>
    public enum BlobImageType
    {
        BLOB_UNKOWN,
        BLOB_JPG,
        BLOB_PNG,
        // Names main_shared uses: jpg images, png layers, and the kinds of page image, which are
        // jpg files too (FileAggregation names them .jpg; the blob sync uploads only JPG and PNG)
        ImageJpg = BLOB_JPG,
        IMAGEJPG = BLOB_JPG,
        ImagePng = BLOB_PNG,
        IMAGEPNG = BLOB_PNG,
        Layer = BLOB_PNG,
        Thumbnail = BLOB_JPG,
        Document = BLOB_JPG,
        Drawing = BLOB_JPG,
        NotePageImage = BLOB_JPG,
        CardPage = BLOB_JPG,
        FlashCardPage = BLOB_JPG
    }
}
