/*
 * Wraps an image stream as a bindable attachment: setting Stream encodes the stream's bytes as
 * Base64, rewinds the stream, and raises change notifications for Stream, Source and Base64String
 * so bound views refresh.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    public class ImageAttachment : IAttachment, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        private Stream _stream;
        public Stream Stream 
        { 
            get => _stream; 
            set
            {
                // Assigning the same stream again skips re-encoding and notifications.
                if(_stream != value)
                {
                    _stream = value;
                    // A null stream clears the attachment's picture.
                    if (_stream == null)
                        Base64String = null;
                    else
                        LoadBase64StringFromStream();
                    OnPropertyChanged(nameof(Stream));
                    OnPropertyChanged(nameof(Source));
                    OnPropertyChanged(nameof(Base64String));
                }
            }
        }
        
        private void LoadBase64StringFromStream()
        {
            using (var memoryStream = new MemoryStream())
            {
                // Copies from the stream's current position to its end.
                _stream.CopyTo(memoryStream);
                Base64String = Convert.ToBase64String(memoryStream.ToArray());
                // Rewinding lets Source read the image from the start after the copy consumed it.
                _stream.Seek(0, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// The lambda reads _stream when the image loads, not when Source is fetched.
        /// </summary>
        public ImageSource Source => ImageSource.FromStream(() => _stream);

        public string Base64String { get; private set; }
    }
}
