// Stand-in for DevExpress.Utils and DevExpress.Data: display formats, sort order and an image
// collection that keeps the images inserted in code (image streams are not read).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime, Custom }

    public class FormatInfo
    {
        public string FormatString { get; set; } = string.Empty;
        public FormatType FormatType { get; set; }
    }

    public class ImageCollectionStreamer { }

    public class ImageCollectionImages : List<Image>
    {
        private readonly Dictionary<int, string> keys = new Dictionary<int, string>();

        public void SetKeyName(int index, string name)
        {
            keys[index] = name;
        }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection() { }

        public ImageCollection(IContainer container)
        {
            container.Add(this);
        }

        public Size ImageSize { get; set; } = new Size(16, 16);
        public ImageCollectionStreamer ImageStream { get; set; }
        public ImageCollectionImages Images { get; } = new ImageCollectionImages();

        /// <summary>
        /// The name and resource type are dropped here. DevExpress keeps the name as the image's
        /// key.
        /// </summary>
        public void InsertImage(Image image, string name, Type resourceType, int index)
        {
            Images.Insert(Math.Min(index, Images.Count), image);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
