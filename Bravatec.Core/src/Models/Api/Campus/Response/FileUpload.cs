/*
 * Response entity for an uploaded file, filled from JSON with the access Uri, the stored name and
 * the user-supplied name, each setter calling OnPropertyChanged. Extension has no setter and is
 * computed on each read from the two names, so deserialization never fills it.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace Bravatec.Core.Models.Api.Campus.Response
{
    /// <summary>
    /// 文件上传返回实体
    /// </summary>
    public class FileUpload : NotifyChangedProperty
    {
        private Uri _uri;
        private string _name;
        private string _originalName;

        /// <summary>
        /// 文件访问地址
        /// </summary>
        [JsonProperty("uri")]
        public Uri Uri
        {
            get => _uri;
            set
            {
                _uri = value;
                OnPropertyChanged(nameof(Uri));
            }
        }
        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// 原始文件名（用户上传时命名）
        /// </summary>
        [JsonProperty("originalname", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string OriginalName
        {
            get => _originalName;
            set
            {
                _originalName = value;
                OnPropertyChanged(nameof(OriginalName));
            }
        }
        /// <summary>
        /// 文件扩展名
        /// </summary>
        [JsonProperty("extension", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Extension
        {
            get
            {
                // Name wins whenever it is non-empty, even without an extension: Name "a1b2" with
                // OriginalName "photo.png" yields an empty string, not ".png".
                if (!string.IsNullOrEmpty(_name))
                {
                    return Path.GetExtension(_name);
                }
                else if (!string.IsNullOrEmpty(_originalName))
                {
                    // GetExtension keeps the leading dot ("photo.png" gives ".png"). Null comes
                    // only when both names are null or empty, and DefaultValueHandling.Ignore then
                    // omits the field.
                    return Path.GetExtension(_originalName);
                }
                else
                    return null;
            }
        }
    }
}
