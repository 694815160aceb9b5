/*
 * Shows one image full screen, with the toolbar hidden while the fragment is up. The image comes
 * from a downloaded leave-request document (by id) or from a local file path, and OnResume picks
 * the source, with the id checked first. The save button asks for storage permission on Android
 * 6.0 and later, then either writes the downloaded bitmap to Pictures or copies the local file to
 * DCIM. In both cases the new file is registered with the gallery, and the fragment removes itself
 * when the save succeeds.
 */
using System;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Java.IO;
using MyPay.AndroidApp.Helper;
using MyPay.Core.API;

namespace MyPay.AndroidApp.Fragments
{
    public class ViewImageFragment : BaseFragment
    {
        /// <summary>
        /// Argument keys: when both are present, the document id wins and the path is ignored for
        /// display.
        /// </summary>
        public const string KeyDocumentId = "KeyDocumentId";
        public const string KeyImagePath = "KeyImagePath";

        /// <summary>
        /// Filled with DateTime.Now.Ticks, so names only repeat if two saves share the same tick.
        /// </summary>
        private const string DocumentFileName = "DocumentFile_{0}.jpg";
        private ImageView _imageView;
        /// <summary>
        /// Matched in OnRequestPermissionsResult to resume the save after the user answers.
        /// </summary>
        private const int RequestPermissionWriteExternal = 1001;
        /// <summary>
        /// Written on a background thread in DownloadImage, then read on the UI thread to show and
        /// save the image.
        /// </summary>
        private Bitmap _bitmap;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Restored in RemoveMenuOnStop.
            MyPaySupportActionBar.Visibility = ViewStates.Gone;

            var viewImageView = inflater.Inflate(Resource.Layout.layout_view_image, container, false);
            viewImageView.FindViewById<RelativeLayout>(Resource.Id.butback).Click += (sender, e) => { SelfDestroy(); };

            _imageView = viewImageView.FindViewById<ImageView>(Resource.Id.view_document);

            SetUpSaveImageButton(viewImageView);

            return viewImageView;
        }

        public override void OnResume()
        {
            base.OnResume();

            // This runs on every resume, so a document is downloaded again each time the fragment
            // resumes.
            if (Arguments.ContainsKey(KeyDocumentId))
            {
                DownloadImage();
                return;
            }

            if (Arguments.ContainsKey(KeyImagePath))
            {
                ShowLocalImage();
                return;
            }

            // With neither key there is nothing to show, so the fragment removes itself.
            SelfDestroy();
            ShowToastMessage("Unable to retrieve image.");
        }

        public void SelfDestroy()
        {
            Activity.SupportFragmentManager.BeginTransaction().Remove(this).Commit();
        }

        private void ShowLocalImage()
        {
            try
            {
                // Any failure while building the URI or loading the file removes the fragment and
                // shows a toast.
                var imageUri = Android.Net.Uri.FromFile(new File(Arguments.GetString(KeyImagePath)));
                _imageView.SetImageURI(imageUri);
            }
            catch
            {
                SelfDestroy();
                ShowToastMessage("Unable to retrieve image.");
            }
        }

        private void DownloadImage()
        {
            ShowProgressDialog("Loading data...");

            // The body blocks on the download and on the byte read; it runs off the UI thread, so
            // the UI is not blocked.
            Task.Factory.StartNew(() =>
                {
                    var content = Leave.DownloadLeaveRequestDocument(Arguments.GetInt(KeyDocumentId), HandleException).Result
                        .Content.ReadAsByteArrayAsync();
                    _bitmap = BitmapFactory.DecodeByteArray(content.Result, 0, content.Result.Length);
                })
                .ContinueWith(task =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        if (_bitmap != null)
                        {
                            _imageView.SetImageBitmap(_bitmap);
                        }

                        HideProgressDialog();
                    });
                });
        }

        private void SetUpSaveImageButton(View v)
        {
            var saveButtonView = v.FindViewById<ImageView>(Resource.Id.save_image_button);
            saveButtonView.Visibility = ViewStates.Visible;
            saveButtonView.Click += (sender, e) =>
            {
                // Below Android 6.0, the permission is granted at install, so the save goes ahead
                // at once.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    if (PermissionChecker.CheckSelfPermission(Activity, Android.Manifest.Permission.WriteExternalStorage) !=
                        PermissionChecker.PermissionGranted)
                    {
                        // No permission yet, so ask the user.
                        RequestPermissions(new string[] { Android.Manifest.Permission.WriteExternalStorage },
                            RequestPermissionWriteExternal);
                        return;
                    }
                }

                OnSaveButtonClicked();
            };
        }

        private void OnSaveButtonClicked()
        {
            if (_bitmap != null)
            {
                SaveImageToGallery(_bitmap);
            }
            else if (Arguments.ContainsKey(KeyImagePath))
            {
                // Without a downloaded bitmap, the local file is copied instead; with neither, as
                // while a download runs or after it failed, there is nothing to save. The tick
                // count in the name keeps each save unique.
                var tempPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS
                                    .Environment.DirectoryDcim)
                                + File.Separator + string.Format(DocumentFileName, DateTime.Now.Ticks);
                // The last argument lets the copy overwrite an existing file of the same name.
                System.IO.File.Copy(Arguments.GetString(KeyImagePath), tempPath, true);

                ImageHelper.SaveImageToGallery(Activity, tempPath);
                SelfDestroy();
                ShowToastMessage("Image saved.");
            }
        }

        /// <summary>
        /// Only this fragment's request code, with the first result granted, goes on to save; every
        /// other result shows the alert.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == RequestPermissionWriteExternal && grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
            {
                // Permission granted. Now save the image to gallery.
                OnSaveButtonClicked();
            }
            else
            {
                ShowAlertDialog("Permission to save images has not been granted!");
            }
        }

        /// <summary>
        /// Brings back the toolbar hidden in OnCreateView.
        /// </summary>
        protected override void RemoveMenuOnStop()
        {
            MyPaySupportActionBar.Visibility = ViewStates.Visible;
        }

        private void SaveImageToGallery(Bitmap bitmap)
        {
            // Saves into the public Pictures directory, while a copied local file goes to DCIM.
            var filePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS
                               .Environment.DirectoryPictures)
                               + "/" + string.Format(DocumentFileName, DateTime.Now.Ticks);

            Task.Factory.StartNew(() => { ImageHelper.MakeImageFile(filePath, bitmap); })
                .ContinueWith(task =>
                {
                    // A failed write registers nothing and keeps the image shown, so the user can
                    // try again.
                    if (task.IsFaulted)
                    {
                        Activity.RunOnUiThread(() => ShowToastMessage("Unable to save image."));
                        return;
                    }

                    // Registration runs on the background thread; only the UI changes are moved to
                    // the UI thread.
                    ImageHelper.SaveImageToGallery(Activity, filePath);

                    Activity.RunOnUiThread(() =>
                    {
                        // The bitmap is recycled after saving, on the UI thread once the image
                        // view no longer shows it, and the fragment removes itself.
                        _imageView.SetImageBitmap(null);
                        bitmap.Recycle();
                        bitmap.Dispose();
                        SelfDestroy();
                        ShowToastMessage("Image saved.");
                    });
                });
        }
    }
}
