// Stand-in for the Nevron.UI / Nevron.UI.WinForm.Controls user-interface library (a commercial
// library no registry serves). Each control is a thin subclass of the Windows Forms control that
// does the work, with only the members this program calls, written from its callers here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Nevron.UI
{
    public enum BorderStyle3D
    {
        Flat,
        Raised,
        Sunken
    }

    /// <summary>A visual part of a control, such as a grouper's header or footer.</summary>
    public class NVisualElement
    {
        public bool Visible = true;
    }
}

namespace Nevron.UI.WinForm.Controls
{
    public enum ColorScheme
    {
        Custom,
        WindowsDefault
    }

    public enum FillStyle
    {
        Solid,
        Gradient
    }

    public sealed class NPalette
    {
        /// <summary>
        /// Setting the scheme changes no colours in this stub, whereas in Nevron UI the palette's
        /// scheme sets the colours the control is drawn with.
        /// </summary>
        public ColorScheme Scheme;
    }

    public sealed class NBorder
    {
        private readonly Control owner;
        public Color BaseColor;
        public Nevron.UI.BorderStyle3D Style;

        internal NBorder(Control owner)
        {
            this.owner = owner;
        }

        public void Update()
        {
            owner.Invalidate();
        }
    }

    public sealed class NButtonProperties
    {
        public int BorderOffset;
    }

    public sealed class NFillInfo
    {
        /// <summary>
        /// The style is only stored in this stub, whereas Nevron's panel paints its background
        /// according to it.
        /// </summary>
        public FillStyle FillStyle;
    }

    public sealed class NListProperties
    {
        public bool ColumnOnLeft;
    }

    public sealed class NGrouperItem : Nevron.UI.NVisualElement
    {
        public string Text = string.Empty;
        public ContentAlignment ContentAlign;
    }

    public class NForm : Form
    {
        public NPalette Palette { get; set; } = new NPalette();
    }

    public class NButton : Button
    {
        public NButton()
        {
            Border = new NBorder(this);
        }

        public NPalette Palette { get; } = new NPalette();
        public NBorder Border { get; private set; }
    }

    public class NTextBox : TextBox
    {
        public NPalette Palette { get; } = new NPalette();
    }

    public class NCheckBox : CheckBox
    {
        public NPalette Palette { get; } = new NPalette();
        public NButtonProperties ButtonProperties { get; } = new NButtonProperties();
        public bool TransparentBackground;
    }

    public class NRadioButton : RadioButton
    {
        public NPalette Palette { get; } = new NPalette();
        public NButtonProperties ButtonProperties { get; } = new NButtonProperties();
        public bool TransparentBackground;
    }

    public class NNumericUpDown : NumericUpDown
    {
        public NPalette Palette { get; } = new NPalette();
    }

    public class NListBoxItem
    {
        public string Text = string.Empty;
        public object Tag;

        public NListBoxItem()
        {
        }

        public NListBoxItem(string text, int imageIndex, bool selected, int indent, Size size)
        {
            Text = text;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>The combo box's items, each an NListBoxItem; a string added becomes one.</summary>
    public sealed class NListBoxItemCollection
    {
        private readonly ComboBox.ObjectCollection items;

        internal NListBoxItemCollection(ComboBox.ObjectCollection items)
        {
            this.items = items;
        }

        public NListBoxItem this[int index]
        {
            get { return (NListBoxItem)items[index]; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public int Add(object item)
        {
            return items.Add(item as NListBoxItem ?? new NListBoxItem { Text = Convert.ToString(item) });
        }

        public void AddRange(object[] range)
        {
            foreach (object item in range)
            {
                Add(item);
            }
        }

        public void Clear()
        {
            items.Clear();
        }
    }

    public class NComboBox : ComboBox
    {
        public NComboBox()
        {
            Items = new NListBoxItemCollection(base.Items);
        }

        public new NListBoxItemCollection Items { get; private set; }
        public NPalette Palette { get; } = new NPalette();
        public NListProperties ListProperties { get; } = new NListProperties();
    }

    public class NTabControl : TabControl
    {
        public NPalette Palette { get; } = new NPalette();
        public bool Selectable;
        public new Padding Padding;
    }

    public class NTabPage : TabPage
    {
    }

    /// <summary>A group box whose header text is its HeaderItem's text.</summary>
    public class NGrouper : GroupBox, ISupportInitialize
    {
        public NPalette Palette { get; } = new NPalette();
        public NGrouperItem HeaderItem { get; } = new NGrouperItem();
        public NGrouperItem FooterItem { get; } = new NGrouperItem();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Text = HeaderItem.Text;
        }
    }

    public class NUIPanel : Panel
    {
        public NPalette Palette { get; } = new NPalette();
        public NFillInfo FillInfo { get; } = new NFillInfo();
    }

    public sealed class NCommandProperties
    {
        public string Text = string.Empty;
    }

    public class NCommand : Component
    {
        public NCommandProperties Properties { get; } = new NCommandProperties();
    }

    public sealed class NMenuOptions
    {
        public bool ColumnOnLeft;
    }

    public class NContextMenu : Component
    {
        public List<NCommand> Commands { get; } = new List<NCommand>();
        public NMenuOptions MenuOptions { get; } = new NMenuOptions();
    }

    /// <summary>A document of the docking manager: a caption and the control it shows.</summary>
    public sealed class NUIDocument
    {
        internal readonly TabPage Page = new TabPage();

        public NUIDocument(string text, Control client)
        {
            Client = client;
            client.Dock = DockStyle.Fill;
            Page.Controls.Add(client);
            Text = text;
        }

        public Control Client { get; private set; }

        public string Text
        {
            get { return Page.Text; }
            set { Page.Text = value; }
        }
    }

    public sealed class NDocumentManager
    {
        private readonly TabControl tabs;
        private readonly List<NUIDocument> documents = new List<NUIDocument>();

        internal NDocumentManager(TabControl tabs)
        {
            this.tabs = tabs;
        }

        public NUIDocument[] Documents
        {
            get { return documents.ToArray(); }
        }

        public void AddDocument(NUIDocument document)
        {
            documents.Add(document);
            tabs.TabPages.Add(document.Page);
        }
    }

    /// <summary>Shows each document of its DocumentManager as a tab page filling the host.</summary>
    public sealed class NDockManager
    {
        public NDockManager(Control host)
        {
            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            host.Controls.Add(tabs);
            tabs.BringToFront();
            DocumentManager = new NDocumentManager(tabs);
        }

        public NDocumentManager DocumentManager { get; private set; }
    }
}
