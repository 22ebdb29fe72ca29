// The start: does the game host's part. It creates GunVanMission as the host does, then reads commands,
// one a line, from standard input; README.md lists them.
using System;
using System.Globalization;
using System.Linq;
using GTA;
using GTA.Math;
using GTAO_TheGunVanInSP;
using LemonUI;

Host.Reset();
GunVanMission mission = new GunVanMission();
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    // Splitting into at most two parts keeps everything after the first word as one argument. A
    // blank line gives no words, so FirstOrDefault yields null and the null case does nothing.
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    string argument = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                // Seconds become whole frames of Host.FrameTime ms: wait 1 gives round(1000 / 33)
                // = 30 frames, and a zero or negative time runs none.
                int frames = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) * 1000 / Host.FrameTime);
                for (int i = 0; i < frames; i++)
                {
                    Host.RunFrame();
                }
                break;
            case "at":
                float[] xyz = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(word => float.Parse(word, CultureInfo.InvariantCulture)).ToArray();
                Game.Player.Character.Position = new Vector3(xyz[0], xyz[1], xyz[2]);
                break;
            case "press":
                Host.Press(Enum.Parse<GTA.Control>(argument));
                // RunFrame clears pressed controls at its end, so running one frame here is what
                // lets scripts see the press.
                Host.RunFrame();
                break;
            case "call":
                iFruitAddon2.CustomiFruit.Dial(argument);
                break;
            case "money":
                Game.Player.Money = int.Parse(argument);
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }
    catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("bad argument: " + line);
    }
}
mission.Abort();
Console.WriteLine(World.GetAllEntities().Count(entity => entity != Game.Player.Character) + " entities left");

static void Show()
{
    Ped player = Game.Player.Character;
    Console.WriteLine("time " + Game.GameTime + " ms");
    Console.WriteLine($"player at {player.Position}, money {Game.Player.Money}, armour {player.Armor}, weapons: {string.Join(", ", player.Weapons.Keys)}");
    foreach (Entity entity in World.GetAllEntities().Where(entity => entity != player))
    {
        string seat = entity is Ped ped && ped.CurrentVehicle != null ? $" in #{ped.CurrentVehicle.Handle}" : "";
        string blip = entity.AttachedBlip != null ? $" blip \"{entity.AttachedBlip.Name}\"" : "";
        // Invariant formatting keeps decimal points as dots whatever the machine's culture.
        Console.WriteLine(FormattableString.Invariant($"#{entity.Handle} {entity.GetType().Name} {entity.Model} at {entity.Position} heading {entity.Heading:0.#} frozen {entity.IsPositionFrozen}{seat}{blip}"));
    }
    foreach (var menu in ObjectPool.VisibleMenus)
    {
        Console.WriteLine($"menu \"{menu.Title}\":");
        foreach (var item in menu.Items)
        {
            Console.WriteLine((item == menu.SelectedItem ? "  > " : "    ") + item.Title + (item.AltTitle != "" ? "  " + item.AltTitle : ""));
        }
    }
    Console.WriteLine("help: " + (Host.HelpText ?? "none"));
}
