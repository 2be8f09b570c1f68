// Stand-in for DevExpress.XtraBars and DevExpress.XtraBars.Ribbon: bar items and a ribbon shown as a
// tab per page with a box of clickable buttons per group.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class BarItemImageOptions
    {
        public int LargeImageIndex { get; set; } = -1;
    }

    public class BarItem : Component
    {
        public string Caption { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public Ribbon.RibbonItemStyles RibbonStyle { get; set; }
        public event ItemClickEventHandler ItemClick;

        public void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    public class BarButtonItem : BarItem { }

    public class BarStaticItem : BarItem { }
}

namespace DevExpress.XtraBars.Ribbon
{
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }

    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; }
    }

    public class RibbonPageGroup : Component
    {
        public List<BarItem> ItemLinks { get; } = new List<BarItem>();
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class RibbonPage : Component
    {
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class RibbonControl : UserControl, ISupportInitialize
    {
        public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public ImageCollection LargeImages { get; set; }
        public int MaxItemId { get; set; }
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();

        public void BeginInit() { }

        // Builds the tabs once the designer has filled pages, groups and links.
        public void EndInit()
        {
            // Pages added after EndInit appear only if EndInit runs again, unlike a DevExpress
            // ribbon, which shows page changes as they are made.
            Controls.Clear();
            var tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (RibbonPage page in Pages)
            {
                var tab = new TabPage(page.Text);
                var groups = new FlowLayoutPanel { Dock = DockStyle.Fill };
                foreach (RibbonPageGroup group in page.Groups)
                {
                    var box = new GroupBox { Text = group.Text, Height = Height - 40 };
                    var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill };
                    foreach (BarItem item in group.ItemLinks)
                    {
                        // Buttons show only the caption. LargeImageIndex, RibbonStyle and
                        // LargeImages go unused here, while a DevExpress ribbon draws the item's
                        // large image.
                        var button = new Button { Text = item.Caption, Name = item.Name, Size = new Size(90, Height - 70) };
                        button.Click += (s, e) => item.PerformClick();
                        buttons.Controls.Add(button);
                    }
                    box.Width = group.ItemLinks.Count * 96 + 12;
                    box.Controls.Add(buttons);
                    groups.Controls.Add(box);
                }
                tab.Controls.Add(groups);
                tabs.TabPages.Add(tab);
            }
            Controls.Add(tabs);
        }
    }
}
