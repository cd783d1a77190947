/*
 * Captures or picks a photo, saves its bytes and a copied file, then reports completion through
 * the CameraWorkCompleted event on the main thread. Getmedia records the target name and resize
 * flag in fields, checks platform support and starts TakePhoto without awaiting it. TakePhoto and
 * Resize then share IsMediaPending, file, myflname and mresize. Callers read iserror, imageByte
 * and LastFileLoaded once the event fires.
 */
using System;

using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.IO;
using static Draderex.App;

namespace Draderex
{
	public class Camera
	{


		public delegate void CameraWorkCompletedEventHalder(object sender, EventArgs e);
		public string LastFileLoaded="";
		public bool iserror=false;
		public string tag="";
		public bool IsMediaPending=false;
		public bool mresize=true;
		public byte[] imageByte=null;
		public string myflname="";
		MediaFile file;

		public static StoreCameraMediaOptions optionsCam;
		ICamera mycam;
		public Camera()
		{
			
		}
		public Camera(ICamera cam)
		{
			mycam = cam;
		}
		public void RaiseCameraEvent(object sender, EventArgs e)
		{
			// Exceptions thrown by any handler are swallowed here, so a failing subscriber never
			// reaches the capture code.
			try
			{
				if (CameraWorkCompleted != null)
				{
					CameraWorkCompleted(sender, e);
				}

			}
			catch { }
		}


		public event CameraWorkCompletedEventHalder CameraWorkCompleted;


		int AttemptTime=0;




		public async Task<bool> Getmedia(string destpath,string filename, tipomedia tipo, bool resize = true)
        {
			try
			{
				// A second call while a capture is pending does nothing and returns false.
				if (!IsMediaPending)
				{
					myflname = filename;
					mresize = resize;
					await CrossMedia.Current.Initialize();
					switch (tipo)
					{

						// The video case starts nothing and raises no event.
						case tipomedia.video:
							break;
						case tipomedia.foto:
						if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
							{
								iserror = true;
								IsMediaPending = false;
								Device.BeginInvokeOnMainThread(() =>
								{
									RaiseCameraEvent(this, null);


								});
								// True is returned only when the platform lacks support; every
								// other path returns false, including one where a capture was
								// started.
								return true;

							}
							// Not awaited: the method returns before the photo exists, so results
							// arrive only through the event.
							TakePhoto(destpath, filename, resize, false);
							break;
						case tipomedia.fromfile:
							if (!CrossMedia.Current.IsPickPhotoSupported)
							{
								iserror = true;
								IsMediaPending = false;
								Device.BeginInvokeOnMainThread(() =>
								{
									RaiseCameraEvent(this, null);


								});
								return true;

							}
							TakePhoto(destpath, filename, resize, true);
							break;
					}
				}
				
			}
			catch (Exception) {
				IsMediaPending = false;
			}
			return false;

		}
		public async void TakePhoto(string mediaPath,string filename,bool resize,bool fromfile)
		{
			try
            {
				IsMediaPending = true;
				iserror = false;
				LastFileLoaded = "";
				AttemptTime = 0;
				if (fromfile)
                {
					file = await CrossMedia.Current.PickPhotoAsync();
					this.file = file;




					DependencyService.Get<ICopy> ().CopyFile(this.file.Path, ((object) filename).ToString()+ ".jpg");
				}
				else
                {
					optionsCam= new StoreCameraMediaOptions { Directory = "TCI", SaveToAlbum=true,
						CompressionQuality=75,CustomPhotoSize=50,
						PhotoSize= PhotoSize.Large,MaxWidthHeight=2000, DefaultCamera= CameraDevice.Rear
					};
                    
					file = await CrossMedia.Current.TakePhotoAsync(optionsCam);
					

					this.file = file;
					if (this.file == null)
                    {
						iserror = true;
                    }



					

				} 
				if (this.file != null)
                {
					string filepath = this.file.Path;
					
					Stream stream = null;
					stream = this.file.GetStream();
				

					BinaryReader binaryReader = new BinaryReader(stream);
					this.imageByte = binaryReader.ReadBytes((int)stream.Length);


					FileManager myfile = new FileManager();

					myfile.SaveImage(imageByte, filename, FolderType.UserDocument);

					this.file.Dispose();
					Resize(filepath);
					
					// Resize leaves IsMediaPending set when the copy returns "Cam.png", so this
					// retries it every 500 ms, up to 20 more times, about ten seconds in all.
					while (AttemptTime < 20)
                    {
						if (IsMediaPending==false)
                        {
							break;
						}

						await Task.Delay(500);
						AttemptTime++;
						Resize(filepath);
					}


				}
				else
                {
					iserror = true;
					IsMediaPending = false;
				}
				
				
			}
			catch (Exception) {
				iserror = true;
				IsMediaPending = false;
			}
			
			// Pending is cleared on every path before the event, so handlers can start a new
			// capture.
			IsMediaPending = false;
			Device.BeginInvokeOnMainThread(() =>
			{
				RaiseCameraEvent(this, null);


			});
		}
		public void Resize(string filepath)
        {
			try
			{

				if (mresize)
                {
					// When resizing, the platform copy returns the name that becomes
					// LastFileLoaded; otherwise the picked file's own path is used.
					LastFileLoaded=DependencyService.Get<ICopy>().CopyFile(filepath, myflname);
					if (LastFileLoaded == "Cam.png")
						return;
				}
				else
                {
					LastFileLoaded = this.file.Path;
				}
			}
			catch
            {

            }
			IsMediaPending = false;
		}
	}
}
