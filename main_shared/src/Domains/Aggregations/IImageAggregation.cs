/*
 * Declares image operations: cropping by four float edges, which returns a string, and building
 * PDF export page images from an image and a layer or from a recto and verso pair, each returning
 * a bool.
 */
namespace main_shared.Domains.Aggregations;

public interface IImageAggregation
{
    string CropImage(string imagepath, float top, float left, float bottom, float right);
    bool CreateNotePageImageForExportPDF(string blobimagepath, string bloblayerpath,bool landscape, string imagename);
    bool CreateCardPageImageForExportPDF(string blobimagepath, string bloblayerpath, bool landscape, string imagename);
    bool CreateFlashCardPageImageForExportPDF(string blobimagerectopath, string blobimagerversopath, string imagename);
}
