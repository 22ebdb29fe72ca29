// Small working replacement for LemonUI (LemonUI, LemonUI.Menus, LemonUI.Elements), with only the members
// that src/ calls. Drawing is the host's and is left out; Process reads the host stand-in's controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA;
using LemonUI.Elements;
using LemonUI.Menus;

namespace LemonUI.Elements
{
    public class ScaledRectangle
    {
        public ScaledRectangle(PointF position, SizeF size)
        {
            Position = position;
            Size = size;
        }

        public PointF Position { get; set; }

        public SizeF Size { get; set; }

        public Color Color { get; set; }
    }
}

namespace LemonUI
{
    public class ObjectPool
    {
        internal static readonly List<ObjectPool> Pools = new List<ObjectPool>();
        readonly List<NativeMenu> menus = new List<NativeMenu>();

        public ObjectPool()
        {
            Pools.Add(this);
        }

        /// <summary>
        /// The visible menus of every pool, for the host to draw.
        /// </summary>
        public static NativeMenu[] VisibleMenus => Pools.SelectMany(pool => pool.menus).Where(menu => menu.Visible).ToArray();

        public bool AreAnyVisible => menus.Any(menu => menu.Visible);

        public void Add(NativeMenu menu)
        {
            menus.Add(menu);
        }

        public void HideAll()
        {
            foreach (NativeMenu menu in menus)
            {
                menu.Visible = false;
            }
        }

        /// <summary>
        /// Each menu that is visible when this starts takes this frame's controls once.
        /// </summary>
        public void Process()
        {
            foreach (NativeMenu menu in menus.Where(menu => menu.Visible).ToList())
            {
                menu.Process();
            }
        }
    }
}

namespace LemonUI.Menus
{
    public class NativeItem
    {
        public NativeItem(string title, string description = "", string altTitle = "")
        {
            Title = title;
            Description = description;
            AltTitle = altTitle;
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public string AltTitle { get; set; }

        public event EventHandler Activated;

        internal virtual void Activate(NativeMenu menu)
        {
            Activated?.Invoke(this, EventArgs.Empty);
        }
    }

    public class NativeSubmenuItem : NativeItem
    {
        internal NativeSubmenuItem(NativeMenu menu) : base(menu.Title)
        {
            Menu = menu;
        }

        public NativeMenu Menu { get; }

        /// <summary>
        /// Shows its menu in place of the one it stands in.
        /// </summary>
        internal override void Activate(NativeMenu menu)
        {
            menu.Visible = false;
            Menu.Visible = true;
            base.Activate(menu);
        }
    }

    public class NativeMenu
    {
        bool visible;

        public NativeMenu(string title, string subtitle)
        {
            Title = title;
            Subtitle = subtitle;
        }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public ScaledRectangle Banner { get; set; }

        public List<NativeItem> Items { get; } = new List<NativeItem>();

        public int SelectedIndex { get; private set; }

        public NativeItem SelectedItem => Items.Count == 0 ? null : Items[SelectedIndex];

        public NativeMenu Parent { get; private set; }

        /// <summary>
        /// Showing the menu raises Shown, hiding it raises Closed.
        /// </summary>
        public bool Visible
        {
            get => visible;
            set
            {
                if (visible != value)
                {
                    visible = value;
                    (value ? Shown : Closed)?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler Shown;
        public event EventHandler Closed;
        public event EventHandler SelectedIndexChanged;

        public void Add(NativeItem item)
        {
            Items.Add(item);
        }

        public NativeSubmenuItem AddSubMenu(NativeMenu menu)
        {
            menu.Parent = this;
            NativeSubmenuItem item = new NativeSubmenuItem(menu);
            Add(item);
            return item;
        }

        /// <summary>
        /// Up and down move the selection round the items, accept activates the selected item, and
        /// cancel closes the menu and shows its parent again.
        /// </summary>
        internal void Process()
        {
            int step = Game.IsControlJustPressed(GTA.Control.FrontendDown) ? 1 : Game.IsControlJustPressed(GTA.Control.FrontendUp) ? -1 : 0;
            if (step != 0 && Items.Count > 0)
            {
                SelectedIndex = (SelectedIndex + step + Items.Count) % Items.Count;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
            if (Game.IsControlJustPressed(GTA.Control.FrontendAccept) && SelectedItem != null)
            {
                SelectedItem.Activate(this);
            }
            else if (Game.IsControlJustPressed(GTA.Control.FrontendCancel))
            {
                Visible = false;
                if (Parent != null)
                {
                    Parent.Visible = true;
                }
            }
        }
    }
}
