/*
 * Sets the data folder from the first argument, registers the scene builders, loads PreLobby and
 * runs half a second of frames before any input is read. Each input line becomes a command word
 * plus the rest of the line as its argument, and every command except quit is followed by another
 * half second of frames so coroutines and Update calls can react to it. BuildLobby creates the
 * lobby hierarchy while it is inactive, assigns each reference the lobby scripts read, and only
 * then activates it. Look and LookAt print state by reflecting public instance fields through
 * Fields and Show.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using RTUI;
using UnityEngine;

/// <summary>
/// The example host: plays Unity's part for the lobby scripts. It builds the scenes, runs the
/// frames and delivers the player's clicks and keys, read as commands from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Without an argument the folder is "data"; bundle cache files and saved configs are
        // written under this path.
        Application.persistentDataPath = args.Length > 0 ? args[0] : "data";
        RegisterLevels();
        Application.LoadLevel("PreLobby");
        // Lets PreLobbyLogic run its first frames before the first command is read.
        PlayerLoop.Run(0.5f);

        string line;
        // The loop stops when the application asks to quit or when input ends and ReadLine returns
        // null.
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Split into at most two parts so the argument keeps its spaces; "click ScrollLeft"
            // gives "ScrollLeft", and a bare "look" gives an empty argument.
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1] : string.Empty;
            switch (words[0])
            {
                case "click":
                    GameObject button = GameObject.Find(arg);
                    // An object without a tk2dUIItem is reported the same way as one that does not
                    // exist.
                    if (button != null && button.GetComponent<tk2dUIItem>() != null)
                        button.GetComponent<tk2dUIItem>().Click();
                    else
                        Console.WriteLine("No button " + arg);
                    break;
                case "press":
                    DialogView dialog = FrontDialog();
                    // Looks up a public parameterless method by its exact name on the front
                    // dialog, so "press Ok" on a GenericDialog runs Ok and then closes it.
                    MethodInfo method = dialog == null ? null : dialog.GetType().GetMethod(arg, Type.EmptyTypes);
                    if (method != null)
                        method.Invoke(dialog, null);
                    else
                        Console.WriteLine("No dialog button " + arg);
                    break;
                case "key":
                    // Escape is the only key handled; any other key name is ignored without a
                    // message.
                    if (arg == "escape")
                        Input.PressKey(KeyCode.Escape);
                    break;
                case "pause":
                case "resume":
                    // Both words share this case; the flag is true only for "pause".
                    PlayerLoop.SendPause(words[0] == "pause");
                    break;
                case "wait":
                    // "wait 2" runs two seconds of frames, then the loop adds its usual half
                    // second.
                    PlayerLoop.Run(float.Parse(arg));
                    break;
                case "look":
                    if (arg == string.Empty)
                        Look();
                    else
                        LookAt(arg);
                    break;
                case "quit":
                    // Returning here leaves Main at once, without the trailing frames.
                    return;
                default:
                    // Any unknown word, including an empty line, prints this list.
                    Console.WriteLine("Commands: click NAME, press METHOD, key escape, pause, resume, wait SECONDS, look, look NAME, quit");
                    break;
            }
            PlayerLoop.Run(0.5f);
        }
    }

    public static void RegisterLevels()
    {
        // A builder runs when LoadLevel is called with its name; "LobbyLoader" only chains on to
        // "Lobby".
        PlayerLoop.LevelBuilders["PreLobby"] = () => new GameObject("PreLobby").AddComponent<PreLobbyLogic>();
        PlayerLoop.LevelBuilders["Lobby"] = () => BuildLobby();
        PlayerLoop.LevelBuilders["LobbyLoader"] = () => Application.LoadLevel("Lobby");
    }

    /// <summary>
    /// The lobby scene, built inactive, wired, then activated as Unity loads a scene.
    /// </summary>
    public static LobbyBehaviour BuildLobby()
    {
        var root = new GameObject("LobbyScene");
        // Kept inactive so no component starts before the references below are assigned.
        root.SetActive(false);

        Add<UILogic>("UILogic", root);
        var configTracker = Add<ConfigTracker>("ConfigTracker", root);
        var bundleTracker = Add<BundleTracker>("BundleTracker", root);
        // The trackers' Start calls updateText, which needs Text already set to show anything.
        configTracker.Text = Add<tk2dTextMesh>("ConfigTrackerText", root);
        bundleTracker.Text = Add<tk2dTextMesh>("BundleTrackerText", root);

        var emitter = Add<DooberEmitter>("CreditEmitter", root);
        var flyup = Add<FlyupText>("FlyupText", root);
        // Inactive like a prefab; FlyupText.Fire turns it on when used.
        flyup.gameObject.SetActive(false);

        var page = Add<LobbyPage>("LobbyPage", root);
        page.FeaturedPointerCard = Card("FeaturedPointer", page.gameObject);
        page.FeaturedSingleCard = Card("FeaturedSingle", page.gameObject);
        page.FeaturedTallCard = Card("FeaturedTall", page.gameObject);

        var lobby = Add<LobbyBehaviour>("Lobby", root);
        lobby.Page = page;
        lobby.ScrollArea = Add<tk2dUIScrollableArea>("ScrollArea", root);
        // Gives the scroll area a length the scroll buttons can move through.
        lobby.ScrollArea.ContentLength = 2000;
        lobby.PromoSprite = Add<tk2dSlicedSprite>("PromoSprite", root);
        lobby.PromoSprite.gameObject.SetActive(false);
        lobby.ScrollLeftButton = Add<tk2dUIItem>("ScrollLeft", root);
        lobby.ScrollRightButton = Add<tk2dUIItem>("ScrollRight", root);
        lobby.CreditEmitter = emitter;
        lobby.CreditWinPrefab = flyup.gameObject;
        // The card art packed with the app; other machines' cards are downloaded.
        lobby.LocalLobbyCardSprites = Add<tk2dSpriteCollectionData>("LobbyCardSprites", root);
        lobby.LocalLobbyCardSprites.spriteNames.AddRange(new[] { "Lucky7", "WildWest", "GoldRush", "DiamondVIP", "HighRollerSlot" });

        // Added to the same object as LobbyBehaviour rather than to a child.
        var highRoller = lobby.gameObject.AddComponent<HighRollerLobbyLogic>();
        highRoller.HighRollerButton = Button("HighRollerButton", root);
        highRoller.TransitionParent = root.transform;
        highRoller.MapContent = new GameObject("MapContent");
        highRoller.MapContent.transform.parent = root.transform;

        var dailyBonus = Add<DailyBonusLobbyLogic>("DailyBonus", root);
        dailyBonus.CoinEmitter = emitter;
        dailyBonus.FlyupTextPrefab = flyup;
        dailyBonus.CollectButton = Button("CollectButton", root);
        // Gives the collect button a text mesh on its own object.
        dailyBonus.CollectButton.gameObject.AddComponent<tk2dTextMesh>();
        dailyBonus.WatchButton = Add<tk2dUIItem>("WatchButton", root);
        dailyBonus.BonusButton = new GameObject("BonusButton");
        dailyBonus.BonusButton.transform.parent = root.transform;
        dailyBonus.NextBonusInText = Add<tk2dTextMesh>("NextBonusInText", root);
        dailyBonus.NextBonusInText.text = "Next bonus in";
        dailyBonus.CollectText = Add<tk2dTextMesh>("CollectText", root);
        dailyBonus.CollectText.text = "Collect!";
        dailyBonus.BonusText = Add<tk2dTextMesh>("BonusText", root);
        dailyBonus.BonusText.text = "Bonus";

        var facebook = Add<FacebookLobbyLogic>("Facebook", root);
        facebook.GiftButton = Add<tk2dUIItem>("GiftButton", root);
        facebook.FacebookButton = Add<tk2dUIItem>("FacebookButton", root);
        facebook.GiftBadge = Add<UIBadge>("GiftBadge", root);
        facebook.CoinEmitter = emitter;
        facebook.FlyupTextPrefab = flyup;

        // Activating the root is what lets every component added above begin running.
        root.SetActive(true);
        return lobby;
    }

    /// <summary>
    /// Creates a child object with the given name and returns the new component; these names are
    /// what "click NAME" and "look NAME" find.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A clickable item that also carries a sliced sprite.
    /// </summary>
    static tk2dUIItem Button(string name, GameObject parent)
    {
        var button = Add<tk2dUIItem>(name, parent);
        button.gameObject.AddComponent<tk2dSlicedSprite>();
        return button;
    }

    /// <summary>
    /// A card is a button whose text mesh shows download progress, plus the LobbyCard component.
    /// </summary>
    static LobbyCard Card(string name, GameObject parent)
    {
        tk2dUIItem item = Button(name, parent);
        item.gameObject.AddComponent<tk2dTextMesh>(); // the card's download progress
        return item.gameObject.AddComponent<LobbyCard>();
    }

    /// <summary>
    /// Null when no UILogic exists or its manager shows no dialog.
    /// </summary>
    static DialogView FrontDialog()
    {
        UILogic ui = UnityEngine.Object.FindObjectOfType<UILogic>();
        return ui == null ? null : ui.DialogManager.Current;
    }

    static void Look()
    {
        Console.WriteLine("Level: " + Application.loadedLevelName);
        // The user line is skipped while UserManager holds no user.
        Engine.User user = UserManager.Instance.User;
        if (user != null)
            Console.WriteLine("User: credits " + user.Credits + ", level " + user.Level.LevelNum + ", VIP tier " + user.CalculateVIPTier());
        DialogView dialog = FrontDialog();
        if (dialog != null)
        {
            Console.WriteLine("Dialog: " + dialog.name + Fields(dialog));
            UILogic ui = UnityEngine.Object.FindObjectOfType<UILogic>();
            // A non-null front dialog means FrontDialog already found a UILogic, so ui is set
            // here.
            Console.WriteLine("Queued: " + ui.DialogManager.GetQueuedDialogs().Count);
        }
        // Lists only cards that have a Bundle assigned.
        Console.WriteLine("Cards: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<LobbyCard>().Where(c => c.Bundle != null).Select(c => c.name)));
        // Prints every text mesh whose text is not null or empty.
        foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Where(t => !string.IsNullOrEmpty(t.text)))
            Console.WriteLine("Text " + text.name + ": " + text.text);
    }

    static void LookAt(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            Console.WriteLine("Nothing named " + name);
            return;
        }
        // Prints each component on the object with its public fields.
        foreach (Component c in go.components)
            Console.WriteLine(c.GetType().Name + Fields(c));
    }

    static string Fields(object o)
    {
        // One line per public instance field, indented by two spaces; properties and non-public
        // fields are not shown.
        return string.Concat(o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => "\n  " + f.Name + " = " + Show(f.GetValue(o))));
    }

    static string Show(object value)
    {
        // Collections other than strings are shown by element, so a list holding "a" and "b"
        // prints as "[a, b]".
        if (value is IEnumerable && !(value is string))
            return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>()) + "]";
        return value == null ? "null" : value.ToString();
    }
}
