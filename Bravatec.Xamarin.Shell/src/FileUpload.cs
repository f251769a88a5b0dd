using System;
using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
    public class FileUpload
    {
        private string _fileExtention = "jpg";
        public string FileExtention
        {
            get
            {
                return _fileExtention;
            }
            set
            {
                _fileExtention = value;
            }
        }

        private string _fileName = Guid.NewGuid().ToString();
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        private List<Byte> _bytesToUpload = new List<Byte>();
        public List<Byte> BytesToUpload
        {
            get
            {
                return _bytesToUpload;
            }
            set
            {
                _bytesToUpload = value;
            }
        }

        public int TotalBytes
        {
            get { return BytesToUpload.Count; }
        }

        private int _uploadId = 0;
        public int UploadId
        {
            get
            {
                return _uploadId;
            }
            set
            {
                _uploadId = value;
            }
        }
        private int _currentChunk = 0;
        public int CurrentChunk
        {
            get
            {
                return _currentChunk;
            }
            set
            {
                _currentChunk = value;
            }
        }

#if __ANDROID__
        private int _chunkSize = 92160;
#elif WINDOWS_UWP
        private int _chunkSize = 184320; //you can try increasing this for UWP since it was giving timeout errors with 90 kb
#else //ios
    private int _chunkSize = 46080;    
#endif
        public int ChunkSize
        {
            get
            {
                return _chunkSize;
            }
            set
            {
                _chunkSize = value;
            }
        }
    }
}
