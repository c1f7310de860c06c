using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.Controls
{
	public partial class ZENBENORUploader
	{
		private string _id = Ext.CreateUID(15);
        private int _bookingID;

        /// <summary>
        /// Functions
        /// </summary>
        [Inject]
		private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

		[Parameter]
		public EventCallback<ModelZENBENORUpload> UploadComplete { get; set; }

		[Parameter]
		public BlobStorageFolder Folder { get; set; }

        /// <summary>
        /// Property: <see cref="BookingID"/>
        /// </summary>
        [Parameter]
        public int BookingID
        {
            get => _bookingID;
            set
            {
                //Don't raise the event if the value hasn't changed
                if (_bookingID == value) return;

                //Else change the value and raise the event
                _bookingID = value;
                BookingIDChanged.InvokeAsync(value);
            }
        }

        /// <summary>
        /// Property change event for <see cref="BookingID"/>
        /// </summary>
        [Parameter]
        public EventCallback<int> BookingIDChanged { get; set; }

        private bool ShowUploadingSplash { get; set; }
		private string UploadInfo { get; set; }


		/// <summary>
		/// <b><see cref="OnInitializedAsync()"/></b>:   Initializes the component
		/// </summary>
		protected override async Task OnInitializedAsync() => await ZENBENOR.Base.Init();

		private async Task FilesSelected(InputFileChangeEventArgs e)
		{
			// With no files this returns before the splash is shown, so nothing needs resetting.
			int fileCount = e.FileCount;
			if (fileCount == 0) return;

			ShowUploadingSplash = true;

			try
			{
				//Create a buffer for the maximum file size of 100MB because it's unlikely there will be a 
				//file larger than that that is uploaded via this functionality

				int maxFileSize = 102400000;

				//Check the file sizes
				if (e.FileCount == 1)
				{
					//Check the file
					if (e.File.Size >= maxFileSize)
					{
						// The limit is 102400000 bytes, and >= means a file of exactly that size
						// is rejected. The check covers every file before any upload, so one
						// oversized file cancels the whole batch.
						ZENBENOR.Base.ShowErrorMessage("The file is too large to be uploaded");
						return;
					}
				}

				else
				{
					//Check all the files
					foreach (IBrowserFile file in e.GetMultipleFiles(e.FileCount))
					{
						if (file.Size >= maxFileSize)
						{
							ZENBENOR.Base.ShowErrorMessage("One or more of the files is too large to be uploaded");
							return;
						}
					}
				}

				//Single file
				if (fileCount == 1)
				{
					UploadInfo = $"Uploading your file ...";

					//Save the file to a memory stream and then upload
					using MemoryStream ms = new MemoryStream();
					// The same limit is passed as maxAllowedSize; the default of 512,000 bytes
					// would make larger documents throw here.
					await e.GetMultipleFiles().First().OpenReadStream(maxFileSize).CopyToAsync(ms);
					// LastUploadID is read right after this upload, so the callback pairs it with
					// this file's name.
					if (await ZENBENOR.API.Uploader.UploadFile(e.GetMultipleFiles().First().Name, BookingID, Folder, ms.ToArray()))
					{
						// Hidden before the saved notice so the notice is not under the overlay.
						ShowUploadingSplash = false;
						await ZENBENOR.Base.DisplaySaved();

						//Invoke the event callback
						if (UploadComplete.HasDelegate) await UploadComplete.InvokeAsync(new ModelZENBENORUpload
						{
							FileName = e.GetMultipleFiles().First().Name,
							UploadID = ZENBENOR.API.Uploader.LastUploadID
						});
					}
					else ZENBENOR.Base.ShowErrorMessage();
				}

				//Multiple files
				else
				{
					foreach (IBrowserFile upload in e.GetMultipleFiles(e.FileCount))
					{
						//Update the screen
						UploadInfo = $"Uploading file {e.GetMultipleFiles(maxFileSize).ToList().IndexOf(upload) + 1} of {fileCount}";

						//Save the file to a memory stream and then upload
						using MemoryStream ms = new MemoryStream();
						await upload.OpenReadStream(maxFileSize).CopyToAsync(ms);
						// Stops at the first failure. Files already sent stay uploaded and have
						// already been reported through UploadComplete.
						if (!await ZENBENOR.API.Uploader.UploadFile(upload.Name, BookingID, Folder, ms.ToArray()))
						{
							ZENBENOR.Base.ShowErrorMessage();
							return;
						}

						//Invoke the event callback
						if (UploadComplete.HasDelegate) await UploadComplete.InvokeAsync(new ModelZENBENORUpload
						{
							FileName = upload.Name,
							UploadID = ZENBENOR.API.Uploader.LastUploadID
						});
					}
				}
			}

			catch (Exception ex)
			{
				Ext.Log(ex);
				ZENBENOR.Base.ShowErrorMessage();
			}

			finally
			{
				ShowUploadingSplash = false;
				// _id is the @key of the InputFile, so a new value rebuilds the input and clears
				// its selection, letting the same files be picked again. Runs on every path,
				// including the early returns.
				_id = Ext.CreateUID(15);
			}
		}

		public class ModelZENBENORUpload
		{
			public int UploadID { get; set; }
			public string FileName { get; set; }
		}
	}
}
