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
        // Names main_shared uses: jpg images, png layers, and the kinds of page image
        ImageJpg = BLOB_JPG,
        IMAGEJPG = BLOB_JPG,
        ImagePng = BLOB_PNG,
        IMAGEPNG = BLOB_PNG,
        Layer = BLOB_PNG,
        Thumbnail = 3,
        Document,
        Drawing,
        NotePageImage,
        CardPage,
        FlashCardPage
    }
}
