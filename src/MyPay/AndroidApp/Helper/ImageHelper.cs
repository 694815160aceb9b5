/*
 * Reads, resizes, recolours and writes image files under the app's personal folder, and turns
 * picked-image URIs into file paths. Most decoders first read only the image bounds, then choose a
 * sample size or density ratio from those dimensions and decode a second time, so large photos can
 * be shrunk while they are decoded. ToByteArray and ToGrayScale build on DecodeBitmapFromFile, and
 * ToGrayScale and ResizeImageFile write through MakeImageFile, which always saves as JPEG at
 * quality 100. JavaObjectWrapper lets a .NET object go where a serializable Java object is
 * required.
 */
using System;
using System.Globalization;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using MyPay.Core.BusinessLayer.Constants;
using Uri = Android.Net.Uri;
using Path = System.IO.Path;
using Environment = System.Environment;

namespace MyPay.AndroidApp.Helper
{
    public class ImageHelper
    {
        public const int PickImage = 1111;
        public const int TakeImage = 2222;
        public const string SmallImageFilename = "smallImage.jpg";
        public const string MediumImageFilename = "mediumImage.jpg";
        public const string LargeImageFilename = "largeImage.jpg";

        /// <summary>
        /// Uses the same file name as ActualSizeImagePath, so both properties resolve to the same
        /// file.
        /// </summary>
        public static string ImageFilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SelvavanLeaveRequestAttachment.jpg"); }
        }

		/// <summary>
		/// Fixed output file for ToGrayScale, so each call replaces the previous gray image.
		/// </summary>
		public static string GrayScaleImageFilePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GrayScaleImage.jpg"); }
		}

        /// <summary>
        /// The three sized paths join the personal folder with the matching filename constants
        /// above.
        /// </summary>
        public static string SmallImagePath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), SmallImageFilename); } }
        public static string MediumImagePath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), MediumImageFilename); } }
        public static string LargeImagePath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), LargeImageFilename); } }

        public static string ActualSizeImagePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SelvavanLeaveRequestAttachment.jpg"); }
        }

        /// <summary>
        /// Use to obtain the path of the image from a file URI
        /// </summary>
        /// <param name="context">
        /// The Context!
        /// </param>
        /// <param name="contentUri">
        /// A content URI pointing to the selected image file.
        /// </param>
        /// <returns>
        /// The Path of the file.
        /// </returns>
        public static string GetRealPathFromURI(Context context, Uri contentUri)
        {
            // Declared outside the try so that finally can close it whether the query succeeds or
            // throws.
            ICursor cursor = null;

            try
            {
                string[] proj = { MediaStore.MediaColumns.Data };
                // Asks the content resolver for only the data column of the row behind the URI; a
                // null cursor makes the next line throw, and that also falls through to the
                // fallback below.
                cursor = context.ContentResolver.Query(contentUri, proj, null, null, null);
                var columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.MediaColumns.Data);
                // Only the first row is read, since the URI is expected to name a single item.
                cursor.MoveToFirst();
                return cursor.GetString(columnIndex);
            }
            catch
            {
                // On KitKat, the uri from external storage provider app is like this:
                // content://com.android.externalstorage.documents/document/0000-0000%3Ag23e7122123.jpg'
                // which can neither be treated as a remote nor local file.
                // For now we just return the path part of the uri.
                return contentUri.Path;
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
        }

        /// <summary>
        /// Divides by 1024 until the value drops below 1024 or the unit list runs out, then formats
        /// with at most two decimals and no space before the unit; for example, 1536 gives 1.5KB,
        /// 1048576 gives 1MB after two divisions, and 500 stays 500B.
        /// </summary>
        public static string GetFileSize(long fileSize)
        {
            float length = fileSize;
            string[] sizes = { "B", "KB", "MB", "GB" };

            int order = 0;
            // The prefix increment runs only when length is at least 1024, so order moves up once
            // for each division.
            while (length >= 1024 && ++order < sizes.Length)
            {
                length = length / 1024;
            }

            // The en-NZ culture fixes the decimal separator to a dot whatever the device locale
            // is.
            return length.ToString("0.##", CultureInfo.GetCultureInfo("en-NZ")) + sizes[order];
        }

        /// <summary>
        /// Draws the source into a new bitmap through a scale matrix centred on the target, so the
        /// whole image shrinks to fill the smaller canvas; Original keeps the size, and any
        /// unlisted scale type falls back to Medium.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap bitmap, MyPayConstants.ScaleType scaleType)
        {
            float sizeMultiplier;
            switch (scaleType)
            {
                case MyPayConstants.ScaleType.Small:
                    sizeMultiplier = 0.3f;
                    break;
                case MyPayConstants.ScaleType.Medium:
                    sizeMultiplier = 0.5f;
                    break;
                case MyPayConstants.ScaleType.Large:
                    sizeMultiplier = 0.7f;
                    break;
                case MyPayConstants.ScaleType.Original:
                    sizeMultiplier = 1f;
                    break;
                default:
                    sizeMultiplier = 0.5f;
                    break;
            }

            // Casting to int drops fractions, so odd sizes round down; for example, Medium on
            // 1000x800 gives 500x400.
            int scaleWidth = (int)(sizeMultiplier * bitmap.Width);
            int scaleHeight = (int)(sizeMultiplier * bitmap.Height);
            // The ratios come from the truncated sizes, so the drawn image fills the target
            // exactly.
            float xRatio = ((float)scaleWidth) / bitmap.Width;
            float yRatio = ((float)scaleHeight) / bitmap.Height;
            float pivotPointX = scaleWidth / 2f;
            float pivotPointY = scaleHeight / 2f;
            // RGB565 has no alpha channel, so transparent areas are not kept.
            var scaledBitmap = Bitmap.CreateBitmap(scaleWidth, scaleHeight, Bitmap.Config.Rgb565);
            var matrix = new Matrix();
            matrix.SetScale(xRatio, yRatio, pivotPointX, pivotPointY);
            var canvas = new Canvas(scaledBitmap) { Matrix = matrix };
            // Offsetting by half the source size puts the source centre on the pivot; with
            // 1000x800 at Medium, drawing at (-250,-200) and scaling by 0.5 around (250,200) maps
            // the corners to (0,0) and (500,400). FilterBitmap smooths the downscale.
            canvas.DrawBitmap(bitmap, pivotPointX - bitmap.Width / 2, pivotPointY - bitmap.Height / 2, new Paint(PaintFlags.FilterBitmap));

            return scaledBitmap;
        }

        /// <summary>
        /// Shrinks while decoding: the bounds are read first, then InSampleSize halves the image
        /// and the InTargetDensity/InDensity ratio applies the multiplier. For example, a Small
        /// image 4000 pixels wide is sampled to 2000 and then scaled by 1200/4000 to 600. There is
        /// no Original case here, so it takes the default 0.5.
        /// </summary>
        public static Bitmap CreateScaledBitmapFromFile(string filePath, MyPayConstants.ScaleType scaleType)
        {
            var options = new BitmapFactory.Options();
            // A bounds-only decode fills OutWidth and OutHeight without allocating pixels.
            options.InJustDecodeBounds = true;
            using (var stream = new FileStream(filePath, FileMode.Open))
            {
                BitmapFactory.DecodeStream(stream, null, options);
            }

            float sizeMultiplier;
            switch (scaleType)
            {
                case MyPayConstants.ScaleType.Small:
                    sizeMultiplier = 0.3f;
                    break;
                case MyPayConstants.ScaleType.Medium:
                    sizeMultiplier = 0.5f;
                    break;
                case MyPayConstants.ScaleType.Large:
                    sizeMultiplier = 0.7f;
                    break;
                default:
                    sizeMultiplier = 0.5f;
                    break;
            }

            var finalBmOptions = new BitmapFactory.Options();
            finalBmOptions.InScaled = true;
            finalBmOptions.InSampleSize = 2;
            // Using the width as the density makes the density ratio equal to the multiplier.
            finalBmOptions.InDensity = options.OutWidth;
            finalBmOptions.InTargetDensity = (int)(sizeMultiplier * options.OutWidth);
            finalBmOptions.InJustDecodeBounds = false;
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return BitmapFactory.DecodeStream(stream, null, finalBmOptions);
            }
        }

        /// <summary>
        /// Picks the sample size from the ratio of the shorter side to its requested size, rounded
        /// by decimal Math.Round, which rounds halves to even; for example, 4000x3000 with a
        /// request of 800x600 takes 3000/600 and returns 5. The result need not be a power of two,
        /// and it rounds to 0 when the shorter side is under half its requested size. Images inside
        /// both limits return 1.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int imageHeight = options.OutHeight;
            int imageWidth = options.OutWidth;
            int inSampleSize = 1;

            if (imageHeight > reqHeight || imageWidth > reqWidth)
            {
                if (imageWidth > imageHeight)
                {
                    inSampleSize = decimal.ToInt32(Math.Round((decimal)((float)imageHeight / (float)reqHeight)));
                }
                else
                {
                    inSampleSize = decimal.ToInt32(Math.Round((decimal)((float)imageWidth / (float)reqWidth)));
                }
            }

            return inSampleSize;
        }

        /// <summary>
        /// Doubles the sample size while half of both dimensions divided by it still exceeds the
        /// limits. The width limit is 1024 and the height limit is 1024 times the integer quotient
        /// of height over width; for example, a width of 3000 and a height of 6000 give a height
        /// limit of 2048 and return 2. With integer division, any image wider than it is tall gets
        /// a height limit of 0.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options)
        {
            int imageHeight = options.OutHeight;
            int imageWidth = options.OutWidth;
            int halfHeight = imageHeight / 2;
            int halfWidth = imageWidth / 2;

            // Determine how much to scale down the image
            int inSampleSize = 1;
            int maxWidth = 1024;
            int maxHeight = maxWidth * (imageHeight / imageWidth);
            if (imageHeight > maxHeight || imageWidth > maxWidth)
            {
                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while (halfHeight / inSampleSize > maxHeight && halfWidth / inSampleSize > maxWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        /// <summary>
        /// Decode bitmap from file.
        /// </summary>
        /// <returns>
        /// The bitmap from file.
        /// </returns>
        /// <param name='filePath'>
        /// File path.
        /// </param>
        /// <param name='hasSampleSize'>
        /// True to scale the image down with a sample size.
        /// </param>
        public static Bitmap DecodeBitmapFromFile(string filePath, bool hasSampleSize = true)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new BitmapFactory.Options();

            // Without sampling, the default options decode the image at full size.
            if (hasSampleSize)
            {
                options.InJustDecodeBounds = true;
                // DecodeFile only reads the bounds here because InJustDecodeBounds is set; the
                // pixel decode below opens the file again as a stream.
                BitmapFactory.DecodeFile(filePath, options);

                // Calculate inSampleSize
                options.InSampleSize = CalculateInSampleSize(options);

                // Decode bitmap with inSampleSize set
                options.InJustDecodeBounds = false;
            }

            // FileMode.Open throws if the file is missing.
            using (var stream = new FileStream(filePath, FileMode.Open))
            {
                return BitmapFactory.DecodeStream(stream, null, options);
            }
        }

        /// <summary>
        /// Converts image file to byte array
        /// </summary>
        /// <param name="path">path of image file</param>
        /// <returns>the byte array of image file</returns>
        public static byte[] ToByteArray(string path)
        {
			// Decodes downsampled first and then re-encodes as JPEG at quality 100, so the bytes
			// are a fresh encoding rather than the file's own bytes.
			Bitmap bitmap = DecodeBitmapFromFile(path, true);
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                return stream.ToArray();
            }
        }

        public static void MakeImageFile(string path, Bitmap bitmap)
        {
            // FileMode.Create replaces any existing file at path.
            using (var stream = new FileStream(path, FileMode.Create))
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            }
        }

		/// <summary>
		/// convert the image to a gray image and save it to a file
		/// </summary>
		/// <param name="path">path of the file</param>
		public static void ToGrayScale(string path)
		{
			// The source path is only read; the result always goes to GrayScaleImageFilePath.
			Bitmap originalBitmap = ImageHelper.DecodeBitmapFromFile(path, true);

			int height = originalBitmap.Height;
			Bitmap grayScaleBitmap = Bitmap.CreateBitmap(originalBitmap.Width, height, Bitmap.Config.Argb8888);
			Canvas canvas = new Canvas(grayScaleBitmap);
			Paint paint = new Paint();
			ColorMatrix colorMatrix = new ColorMatrix();
			// A saturation of 0 makes the colour filter turn every pixel gray.
			colorMatrix.SetSaturation(0);
			ColorMatrixColorFilter colorMatrixColorFilter = new ColorMatrixColorFilter(colorMatrix);
			paint.SetColorFilter(colorMatrixColorFilter);
			canvas.DrawBitmap(originalBitmap, 0, 0, paint);
			ImageHelper.MakeImageFile(ImageHelper.GrayScaleImageFilePath, grayScaleBitmap);

			// Recycle frees the source pixels as soon as the gray copy is saved.
			originalBitmap.Recycle();
			paint.Dispose();
			canvas.Dispose();
		}

        /// <summary>
        /// Resize file larger than 10mb
        /// </summary>
        /// <param name="context">Context to open file stream</param>
        /// <param name="filePath">image file path</param>
        public static void ResizeImageFile(Context context, string filePath)
        {
            try
            {
                /* scale the image, so it won't be larger than 10mb */
                var options = new BitmapFactory.Options();
                options.InJustDecodeBounds = true;
                using (var stream = new FileStream(filePath, FileMode.Open))
                {
                    BitmapFactory.DecodeStream(stream, null, options);
                }

                var scale = 1;

                // Tests the pixel count, not the file bytes: scale doubles until width times
                // height divided by scale squared is at most 10 x 1048576. For example, 8000x6000
                // is 48,000,000, which needs scale 4 and gives 3,000,000.
                while ((options.OutWidth * options.OutHeight * (1 / Math.Pow(scale, 2))) > (1048576 * 10))
                {
                    scale *= 2;
                }

                // At scale 1 the file is left as it is.
                if (scale > 1)
                {
                    // New options clear the bounds-only state before the real decode.
                    options = new BitmapFactory.Options();
                    options.InSampleSize = scale;
                    options.InJustDecodeBounds = false;

                    Bitmap scaledBm;
                    using (var stream = new FileStream(filePath, FileMode.Open))
                    {
                        scaledBm = BitmapFactory.DecodeStream(stream, null, options);
                    }

                    /* overwrite the current file */
                    ImageHelper.MakeImageFile(filePath, scaledBm);
                }
            }
            catch (Exception e)
            {
                // Any failure is printed and swallowed, so callers get no error signal.
                Console.WriteLine(e.StackTrace);
            }
        }

		/// <summary>
		/// Saves the image to gallery.
		/// </summary>
		/// <param name="activity">Any activity.</param>
		/// <param name="path">Path.</param>
		public static void SaveImageToGallery(Android.App.Activity activity, string path)
		{
			// The media scanner broadcast asks the system to index the file so gallery apps can
			// list it, so the file must already exist at path.
			Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
			Uri contentUri = Uri.FromFile(new Java.IO.File(path));
			mediaScanIntent.SetData(contentUri);
			activity.SendBroadcast(mediaScanIntent);
		}
    }

    /// <summary>
    /// Wraps any .NET object in a Java object that implements ISerializable, so it can be passed to
    /// Android APIs that expect a Java object; ToString forwards to the wrapped value.
    /// </summary>
    public class JavaObjectWrapper : Java.Lang.Object, Java.IO.ISerializable
    {
        public object Object;

        public JavaObjectWrapper(object obj)
        {
            this.Object = obj;
        }

        public override string ToString()
        {
            return this.Object.ToString();
        }
    }
}
