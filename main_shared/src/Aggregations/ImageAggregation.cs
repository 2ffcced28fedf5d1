/*
 * Crops images by percentage margins and builds page images for PDF export from a background
 * image, an optional overlay layer, or a front and back pair, all with SkiaSharp. Each public
 * method reads its source files from disk, draws onto a new bitmap through a canvas, encodes the
 * result as JPEG at quality 100, and writes it into a folder under the user's Documents directory.
 * It then returns the output path or a success flag. A missing crop source yields null, while
 * missing page inputs are simply left out, and any exception becomes null or false. The private
 * ScaleAndCenter helpers fit a bitmap inside the whole page, its upper half or its lower half
 * while keeping its aspect ratio, draw it there, and return the rectangle so callers can stroke a
 * light grey border around it.
 */
using System;
using Azure.Storage.Blobs;
using System.IO;
using SkiaSharp;
using System.Linq;
using main_shared.Domains.Aggregations;

namespace main_shared.Aggregations
{
    /// <summary>
    /// Has no fields, so calls do not depend on one another except through the files they leave in
    /// the shared output folders.
    /// </summary>
    public class ImageAggregation:IImageAggregation
    {
        public ImageAggregation()
        {

        }

        /// <summary>
        /// The four bounds are percentages of the source size, measured from the top-left corner;
        /// returns the written JPEG path, or null when the source is missing or any step throws.
        /// </summary>
        public string CropImage(string imagepath, float top,float left,float bottom,float right)
        {
            try {

                if (!File.Exists(imagepath))
                {
                    return null;
                }

                var image = SKBitmap.Decode(imagepath);

                var width = image.Width;
                var height = image.Height;

                // Percent to pixels, rounded down: for a 2000 px wide image with left 10, x =
                // floor(10 * 2000 / 100) = 200.
                var x = (int)Math.Floor(left * width / 100);
                var y = (int)Math.Floor(top * height / 100);

                // Width is the span between the two horizontal margins; with left 10 and right 60
                // on 2000 px this gives floor(50 * 2000 / 100) = 1000 px.
                var cropWidth = (int)Math.Floor(((right - left) * width) / 100);
                var cropHeight = (int)Math.Floor(((bottom - top) * height) / 100);

                var rect = new SKRect(x, y, x + cropWidth, y + cropHeight);

                // The target bitmap is exactly the crop size, so the source rectangle is drawn
                // onto it at 1:1 scale.
                var newBitmap = new SKBitmap(cropWidth, cropHeight, false);

                var targetrect = new SKRect(0, 0, cropWidth, cropHeight);

                var canvas = new SKCanvas(newBitmap);

                // White shows through anywhere the source rectangle extends past the decoded
                // image.
                canvas.Clear(SKColors.White);

                canvas.DrawBitmap(image, rect, targetrect);

               
                var tempdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "appointment");
                // The file name comes from the current UTC time plus a fixed suffix, so two crops
                // within the same second produce the same name.
                var temppath = Path.Combine(tempdir, DateTime.UtcNow.ToString("yyyy-dd-M-hh-mm-ss") + "smartmargin.jpg");
                System.IO.Directory.CreateDirectory(tempdir);

                // Every existing JPEG in the folder is deleted before writing, so only the newest
                // crop survives and any path returned by an earlier call no longer points to a
                // file.
                foreach(var tempfile in Directory.EnumerateFiles(tempdir, "*.jpg", SearchOption.TopDirectoryOnly)) {

                    System.IO.File.Delete(tempfile);
                }

                var data = newBitmap.Encode(SKEncodedImageFormat.Jpeg, 100);

                File.WriteAllBytes(temppath, data.ToArray());

                data.Dispose();
                canvas.Dispose();
                newBitmap.Dispose();
                image.Dispose();

                return temppath;


            } catch (Exception ex)
            {

                // Any failure, such as a file that does not decode, surfaces only as null with no
                // details.
                return null;
            }
        }
        /// <summary>
        /// ratioh is height divided by width. If the image is relatively taller than the target
        /// area, it fills the full target height and is centred horizontally; otherwise it spans
        /// 95% of the width and is centred vertically. Example on 1240x1754: a 1000x2000 image
        /// (ratio 2 &gt; 1.41) becomes 877x1754 at left 181.5; a 2000x1000 image (ratio 0.5)
        /// becomes 1178x589 at top 582.5.
        /// </summary>
        SKRect ScaleAndCenter(SKCanvas canvas, SKBitmap blobimage, int width, int height)
        {
            float ratioh = (float)blobimage.Height / blobimage.Width;

            if ((float)height / width < ratioh)
            {
                float imageheight = height * 1f;
                float imagewidth = imageheight / ratioh;

                float left = (width - imagewidth) / 2;
                float top = (height - imageheight) / 2;

                var rect = new SKRect(left, top, left+imagewidth, top+imageheight);

                canvas.DrawBitmap(blobimage, rect);
                return rect;
            }
            else
            {
                var imagewidth0 = width * .95f;
                var imageheight0 = imagewidth0 * ratioh;

                float left = (width - imagewidth0) / 2;
                float top = (height - imageheight0) / 2;

                var rect = new SKRect(left, top, left + imagewidth0, top + imageheight0);

                canvas.DrawBitmap(blobimage, rect);
                return rect;
            }
        }

        /// <summary>
        /// Same fitting as ScaleAndCenter, but inside the upper half of the target. With 1240x1754
        /// the half-page ratio is about 0.707, so a square image becomes 877x877 at left 181.5 and
        /// top 0.
        /// </summary>
        SKRect ScaleAndCenterTop(SKCanvas canvas, SKBitmap blobimage, int width, int height)
        {
            float ratioh = (float)blobimage.Height / blobimage.Width;

            if ((float)height / width / 2 < ratioh)
            {
                float imageheight = height * 1f / 2;
                float imagewidth = imageheight / ratioh;

                float left = (width - imagewidth) / 2;
                // Centres vertically within the top half only, whose height is height / 2.
                float top = (height / 2f - imageheight) / 2;

                var rect = new SKRect(left, top, left + imagewidth, top + imageheight);

                canvas.DrawBitmap(blobimage, rect);
                return rect;
            }
            else
            {
                var imagewidth0 = width * .95f;
                var imageheight0 = imagewidth0 * ratioh;

                float left = (width - imagewidth0) / 2;
                float top = ( height/2f - imageheight0) / 2;

                var rect = new SKRect(left, top, left + imagewidth0, top + imageheight0);

                canvas.DrawBitmap(blobimage, rect);
                return rect;
            }
        }

        /// <summary>
        /// Mirror of ScaleAndCenterTop for the lower half. The vertical centring is computed within
        /// a half-height band and then shifted down by height / 2.
        /// </summary>
        SKRect ScaleAndCenterBottom(SKCanvas canvas, SKBitmap blobimage, int width, int height)
        {
            float ratioh = (float)blobimage.Height / blobimage.Width;

            if ((float)height / width / 2 < ratioh)
            {
                float imageheight = height * 1f / 2;
                float imagewidth = imageheight / ratioh;

                float left = (width - imagewidth) / 2;
                // Adding height / 2f moves the centred position from the top band into the bottom
                // band; the square example lands at top 877.
                float top = (height/2f - imageheight)/2 + height/2f;

                var rect = new SKRect(left, top, left + imagewidth, top + imageheight);

                canvas.DrawBitmap(blobimage, rect);
                return rect;
            }
            else
            {
                var imagewidth0 = width * .95f;
                var imageheight0 = imagewidth0 * ratioh;

                float left = (width - imagewidth0) / 2;
                float top = (height/2f - imageheight0) / 2 + height/2f;

                var rect = new SKRect(left, top, left + imagewidth0, top + imageheight0);

                canvas.DrawBitmap(blobimage, rect);
                return rect;
            }
        }

        /// <summary>
        /// Draws the background, then the layer over it, on a fixed 1240x1754 white page and saves
        /// it as exportpdf/imagename, replacing any file with that name. Returns false on any
        /// exception.
        /// </summary>
        public bool CreateNotePageImageForExportPDF(string blobimagepath, string bloblayerpath, bool landscape, string imagename)
        {
            try {

                var bitmapTarget = new SKBitmap(1240, 1754, true);

                var canvas = new SKCanvas(bitmapTarget);

                canvas.Clear(SKColors.White);

                // If the background file is missing, rect stays the empty default, so the border
                // below is stroked with zero size at the origin.
                SKRect rect = default(SKRect);

                if (File.Exists(blobimagepath))
                {
                    var blobImage = SKBitmap.Decode(blobimagepath);
                    rect = new SKRect(0, 0, blobImage.Width, bitmapTarget.Height);

                    if (landscape)
                    {
                        // For landscape, the bitmap is turned 90 degrees clockwise. The new bitmap
                        // swaps width and height; translating by the source height and then
                        // rotating maps source point (x, y) to (height - y, x).
                        SKBitmap rotatedBitmap = new SKBitmap(blobImage.Height, blobImage.Width, false);
                        using (SKCanvas c = new SKCanvas(rotatedBitmap))
                        {
                            c.Clear();
                            c.Translate(blobImage.Height, 0);
                            c.RotateDegrees(90);
                            c.DrawBitmap(blobImage, new SKPoint());
                        }
                        // The border rectangle comes from where the background was actually
                        // placed.
                        rect = ScaleAndCenter(canvas, rotatedBitmap, 1240, 1754);
                        rotatedBitmap.Dispose();
                    }
                    else
                    {
                        rect = ScaleAndCenter(canvas, blobImage, 1240, 1754);
                    }
                    blobImage.Dispose();
                }


                // The layer goes through the same fitting as the background, so it lines up with
                // it exactly when both files share an aspect ratio.
                if (File.Exists(bloblayerpath))
                {
                    var layerimage = SKBitmap.Decode(bloblayerpath);

                    if (landscape)
                    {
                        SKBitmap rotatedBitmap = new SKBitmap(layerimage.Height, layerimage.Width, false);
                        using (SKCanvas c = new SKCanvas(rotatedBitmap))
                        {
                            c.Clear();
                            c.Translate(layerimage.Height, 0);
                            c.RotateDegrees(90);
                            c.DrawBitmap(layerimage, new SKPoint());
                        }
                        // The layer's rectangle is discarded, so the border always follows the
                        // background's placement.
                        ScaleAndCenter(canvas, rotatedBitmap, 1240, 1754);
                        rotatedBitmap.Dispose();
                    }
                    else
                    {
                        ScaleAndCenter(canvas, layerimage, 1240, 1754);
                    }
                    layerimage.Dispose();
                }


                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.LightGray,
                    StrokeWidth = 4,
                    StrokeCap = SKStrokeCap.Round
                };

                // Drawn last, so the border sits on top of both images.
                canvas.DrawRect(rect, paint);

           
                var tempdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportpdf");
                var temppath = Path.Combine(tempdir, imagename);
                System.IO.Directory.CreateDirectory(tempdir);

                var data = bitmapTarget.Encode(SKEncodedImageFormat.Jpeg, 100);

                File.WriteAllBytes(temppath, data.ToArray());

                data.Dispose();
                paint.Dispose();
                canvas.Dispose();
                bitmapTarget.Dispose();

                return true;


            }
            catch (Exception ex)
            {
                return false;
            }


        }

        /// <summary>
        /// Same composition as CreateNotePageImageForExportPDF, except for the border when the
        /// background is missing.
        /// </summary>
        public bool CreateCardPageImageForExportPDF(string blobimagepath, string bloblayerpath, bool landscape, string imagename)
        {
            try
            {

                var bitmapTarget = new SKBitmap(1240, 1754, true);

                var canvas = new SKCanvas(bitmapTarget);

                canvas.Clear(SKColors.White);

                // Starts as the whole page, so when no background file exists the border traces
                // the page edges instead of collapsing to zero size.
                var rect = new SKRect(0, 0, bitmapTarget.Width, bitmapTarget.Height);


                if (File.Exists(blobimagepath))
                {
                    var blobImage = SKBitmap.Decode(blobimagepath);

                    if (landscape)
                    {
                        SKBitmap rotatedBitmap = new SKBitmap(blobImage.Height, blobImage.Width, false);
                        using (SKCanvas c = new SKCanvas(rotatedBitmap))
                        {
                            c.Clear();
                            c.Translate(blobImage.Height, 0);
                            c.RotateDegrees(90);
                            c.DrawBitmap(blobImage, new SKPoint());
                        }
                        // Replaces the full-page rectangle with the fitted background area, so the
                        // border then frames the image.
                        rect = ScaleAndCenter(canvas, rotatedBitmap, 1240, 1754);
                        rotatedBitmap.Dispose();
                    }
                    else
                    {
                        rect = ScaleAndCenter(canvas, blobImage, 1240, 1754);
                    }
                    blobImage.Dispose();
                }





                // The overlay is fitted independently and does not change rect.
                if (File.Exists(bloblayerpath))
                {
                    var layerimage = SKBitmap.Decode(bloblayerpath);

                    if (landscape)
                    {
                        SKBitmap rotatedBitmap = new SKBitmap(layerimage.Height, layerimage.Width, false);
                        using (SKCanvas c = new SKCanvas(rotatedBitmap))
                        {
                            c.Clear();
                            c.Translate(layerimage.Height, 0);
                            c.RotateDegrees(90);
                            c.DrawBitmap(layerimage, new SKPoint());
                        }
                        ScaleAndCenter(canvas, rotatedBitmap, 1240, 1754);
                        rotatedBitmap.Dispose();
                    }
                    else
                    {
                        ScaleAndCenter(canvas, layerimage, 1240, 1754);
                    }
                    layerimage.Dispose();
                }


                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.LightGray,
                    StrokeWidth = 4,
                    StrokeCap = SKStrokeCap.Round
                };

                

                // The 4 px stroke is centred on rect's edges, so half of it falls inside the image
                // area.
                canvas.DrawRect(rect, paint);


                var tempdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportpdf");
                var temppath = Path.Combine(tempdir, imagename);
                System.IO.Directory.CreateDirectory(tempdir);

                var data = bitmapTarget.Encode(SKEncodedImageFormat.Jpeg, 100);

                File.WriteAllBytes(temppath, data.ToArray());

                data.Dispose();
                paint.Dispose();
                canvas.Dispose();
                bitmapTarget.Dispose();

                return true;


            }
            catch (Exception ex)
            {
                return false;
            }

        }
        /// <summary>
        /// Puts the recto image in the upper half of the page and the verso image in the lower
        /// half, each with its own border. The result is saved as exportpdf/imagename, and false is
        /// returned on any exception.
        /// </summary>
        public bool CreateFlashCardPageImageForExportPDF(string blobimagerectopath, string blobimagerversopath, string imagename)
        {
            try
            {

                var bitmapTarget = new SKBitmap(1240, 1754, true);

                var canvas = new SKCanvas(bitmapTarget);

                canvas.Clear(SKColors.White);

                // Either side may be missing; that half of the page then stays white and gets no
                // border.
                if (File.Exists(blobimagerectopath))
                {
                    var blobImage = SKBitmap.Decode(blobimagerectopath);
                    
                    // Fitted into the top half only, with the rectangle kept for the border drawn
                    // just after.
                    var rect = ScaleAndCenterTop(canvas, blobImage, 1240, 1754);

                    var paint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.LightGray,
                        StrokeWidth = 4,
                        StrokeCap = SKStrokeCap.Round
                    };

                    canvas.DrawRect(rect, paint);

                }


                if (File.Exists(blobimagerversopath))
                {
                    var layerimage = SKBitmap.Decode(blobimagerversopath);
               
                    // Fitted into the bottom half, so the two sides never overlap on the page.
                    var rect = ScaleAndCenterBottom(canvas, layerimage, 1240, 1754);

                    var paint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = SKColors.LightGray,
                        StrokeWidth = 4,
                        StrokeCap = SKStrokeCap.Round
                    };

                    canvas.DrawRect(rect, paint);

                }


                // Shares the exportpdf folder with the other export methods; unlike CropImage, it
                // does not clear existing files, so earlier page images stay in place.
                var tempdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportpdf");
                var temppath = Path.Combine(tempdir, imagename);
                System.IO.Directory.CreateDirectory(tempdir);

                var data = bitmapTarget.Encode(SKEncodedImageFormat.Jpeg, 100);

                File.WriteAllBytes(temppath, data.ToArray());

                // Returns true once the bytes are written, whether or not either source image was
                // present.
                return true;


            }
            catch (Exception ex)
            {
                return false;
            }

        }
    }
}
