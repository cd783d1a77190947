/*
 * Describes one media item by type, tag, paths and source object, exposing Image and Thumb as
 * ImageSource values built lazily from path and pathThumb.
 */
using System.Diagnostics.Contracts;
using Xamarin.Forms;

namespace Draderex
{
	public class Media
	{
		public enum mediaTypes { Nothing, foto, video };
		public mediaTypes MediaType;
		public object MediaFile;
		public string Tag;
		public string path;
		public string pathThumb;
		public bool issended = false;
		ImageSource _image;
		ImageSource _Thumb;
		public Media(object obj, mediaTypes type)
		{
			MediaType = type;
			MediaFile = obj;
			issended = false;
		}

		public Media(string tagID)
		{
			Tag = tagID;
			issended = false;
		}

		public Media Clone()
		{
			// The copy gets Tag, Image, Thumb, MediaFile, MediaType and path; pathThumb and
			// issended are not carried over, and reading Image here may first load it from path.
			return new Media((Tag).ToString()) { Image = Image, Thumb = Thumb, MediaFile = MediaFile, MediaType = MediaType,path=path };
		}
		public ImageSource Image
		{
			get
			{
				try
				{
					if (_image == null && path != null && path != "")
					{
						try
						{
							// The string converts implicitly to a file-based ImageSource, which is
							// cached so later reads skip the conversion.
							_image = path;
							return _image;
						}
						catch { return null; }


					}
					else
					{
						return _image;
					}


				}
				catch { return null; }
			}
			set
			{
				_image = value;
			}
		}
		public ImageSource Thumb
		{
			get
			{
				try
				{
					if (_Thumb == null && pathThumb != null && pathThumb != "")
					{
						try
						{
							_Thumb = pathThumb;
							return _Thumb;
						}
						catch { return null; }


					}
					else
					{
						return _Thumb;
					}


				}
				catch { return _Thumb; }
			}
			set
			{
				_Thumb = value;
			}
		}
	}

}
