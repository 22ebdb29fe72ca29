using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using LemonUI;
using LemonUI.Menus;
using Good = (string Group, string Name, GTA.WeaponHash Weapon, string Model, int Price, int Amount);

namespace HKHModHelperNew
{
    /// <summary>
    /// The Weapons & Gear shop: a submenu for each group of goods, buying, and the display gun.
    /// </summary>
    public class Class1
    {
        /// <summary>
        /// While true, the weapon selected in an open menu stands at GunLockerMarker + GunOffset,
        /// turned to GunHeading.
        /// </summary>
        public static bool DisplayGun;
        public static Vector3 GunOffset;
        public static float GunHeading;
        public static Vector3 GunLockerMarker;

        /// <summary>
        /// The goods for sale. Model is the prop shown at the van, null for armour; Amount is the ammo
        /// given with a weapon, or the Armor that armour sets.
        /// </summary>
        static readonly List<Good> Goods = new List<Good>
        {
            ("Weapons", "Pistol", WeaponHash.Pistol, "w_pi_pistol", 2500, 120),
            ("Weapons", "SMG", WeaponHash.SMG, "w_sb_smg", 7500, 300),
            ("Weapons", "Assault Rifle", WeaponHash.AssaultRifle, "w_ar_assaultrifle", 8550, 300),
            ("Weapons", "Pump Shotgun", WeaponHash.PumpShotgun, "w_sg_pumpshotgun", 3500, 60),
            ("Weapons", "Sniper Rifle", WeaponHash.SniperRifle, "w_sr_sniperrifle", 20000, 40),
            ("Throwables", "Grenade", WeaponHash.Grenade, "w_ex_grenadefrag", 250, 5),
            ("Throwables", "Sticky Bomb", WeaponHash.StickyBomb, "w_ex_pe", 600, 5),
            ("Throwables", "Molotov", WeaponHash.Molotov, "w_ex_molotov", 200, 5),
            ("Throwables", "Pipe Bomb", WeaponHash.PipeBomb, "w_ex_pipebomb", 500, 5),
            ("Body Armor", "Light Armor", 0, null, 500, 40),
            ("Body Armor", "Standard Armor", 0, null, 1000, 60),
            ("Body Armor", "Heavy Armor", 0, null, 1500, 80),
            ("Body Armor", "Super Heavy Armor", 0, null, 2500, 100),
        };

        private Prop ShownGun;

        /// <summary>
        /// Adds a submenu for each group to menu, pool and menus, with an item for each good showing
        /// its price; activating an item buys the good.
        /// </summary>
        public void SetupWeapons(ObjectPool pool, NativeMenu menu, List<NativeMenu> menus)
        {
            foreach (IGrouping<string, Good> group in Goods.GroupBy(good => good.Group))
            {
                List<Good> goods = group.ToList();
                NativeMenu groupMenu = new NativeMenu(group.Key, group.Key);
                menu.AddSubMenu(groupMenu);
                pool.Add(groupMenu);
                menus.Add(groupMenu);
                foreach (Good good in goods)
                {
                    NativeItem item = new NativeItem(good.Name, "", "$" + good.Price);
                    item.Activated += (sender, e) => Buy(good);
                    groupMenu.Add(item);
                }
                EventHandler showSelected = (sender, e) => ShowGun(goods[groupMenu.SelectedIndex]);
                groupMenu.Shown += showSelected;
                groupMenu.SelectedIndexChanged += showSelected;
                groupMenu.Closed += (sender, e) => RemoveGun();
            }
        }

        /// <summary>
        /// Takes the price and gives the good when the player's money covers it; else nothing changes.
        /// </summary>
        private void Buy(Good good)
        {
            if (Game.Player.Money < good.Price)
            {
                GTA.UI.Notification.Show("You need $" + good.Price + " for the " + good.Name + ".");
                return;
            }
            Game.Player.Money -= good.Price;
            if (good.Model == null)
            {
                Game.Player.Character.Armor = good.Amount;
            }
            else
            {
                Game.Player.Character.Weapons.Give(good.Weapon, good.Amount, true, true);
            }
            GTA.UI.Notification.Show("Bought the " + good.Name + " for $" + good.Price + ".");
        }

        /// <summary>
        /// Replaces the display gun with the good's weapon, when it has one and DisplayGun is set.
        /// </summary>
        private void ShowGun(Good good)
        {
            RemoveGun();
            if (DisplayGun && good.Model != null)
            {
                Model model = new Model(good.Model);
                model.Request(250);
                ShownGun = World.CreateProp(model, GunLockerMarker + GunOffset, new Vector3(0, 0, GunHeading), false, false);
            }
        }

        private void RemoveGun()
        {
            if (ShownGun != null)
            {
                ShownGun.Delete();
                ShownGun = null;
            }
        }
    }
}
