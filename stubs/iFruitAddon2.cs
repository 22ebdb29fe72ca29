// Small working replacement for iFruitAddon2, with only the members that src/ calls. The phone itself is
// the host's: Dial stands for the player dialling a contact, and drawing is left out.
using System.Collections.Generic;
using System.Drawing;
using GTA;

namespace iFruitAddon2
{
    public enum SoftKeyIcon
    {
        Fire,
        Police,
        Website
    }

    public class Wallpaper
    {
        public Wallpaper(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Wallpaper BadgerDefault { get; } = new Wallpaper("badger_default");
    }

    public class ContactIcon
    {
        public ContactIcon(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public delegate void ContactAnsweredEvent(iFruitContact contact);

    public class iFruitContact
    {
        public iFruitContact(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// How long the contact rings before it answers, in milliseconds of game time.
        /// </summary>
        public int DialTimeout { get; set; }

        public ContactIcon Icon { get; set; }

        public event ContactAnsweredEvent Answered;

        internal void Answer()
        {
            Answered?.Invoke(this);
        }
    }

    public class CustomiFruit
    {
        internal static string Dialled;
        static int dialledAt;

        public Color CenterButtonColor { get; set; }

        public Color LeftButtonColor { get; set; }

        public Color RightButtonColor { get; set; }

        public SoftKeyIcon CenterButtonIcon { get; set; }

        public SoftKeyIcon LeftButtonIcon { get; set; }

        public SoftKeyIcon RightButtonIcon { get; set; }

        public List<iFruitContact> Contacts { get; } = new List<iFruitContact>();

        /// <summary>
        /// The host's call: the player dials the contact with this name.
        /// </summary>
        public static void Dial(string name)
        {
            Dialled = name;
            dialledAt = Game.GameTime;
        }

        /// <summary>
        /// Plain stand-in: the wallpaper is drawn by the phone, which is the host's.
        /// </summary>
        public void SetWallpaper(Wallpaper wallpaper)
        {
        }

        /// <summary>
        /// Puts the phone away, ending any call.
        /// </summary>
        public void Close()
        {
            Dialled = null;
        }

        /// <summary>
        /// Answers the dialled contact once its DialTimeout has passed, if it is active.
        /// </summary>
        public void Update()
        {
            iFruitContact contact = Contacts.Find(c => c.Name == Dialled);
            if (contact != null && contact.Active && Game.GameTime - dialledAt >= contact.DialTimeout)
            {
                Dialled = null;
                contact.Answer();
            }
        }
    }
}
