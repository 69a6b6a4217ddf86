// The game's scene, as Unity's editor would hold it: objects, prefabs (under an inactive holder, so
// they never run), the inspector's values and the card, enemy and wave data. It is built under an
// inactive root that is activated last, so every Awake sees its fields. Run turns a typed command
// into pointer input and frames; Screen says what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the scene in code and drives it; Build must run before Run, Screen, Hand or Target, since
/// they read the managers' Instance properties and the targets filled here.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Length of every frame Step here; wait turns seconds into frames with it, so wait 1 runs
    /// round(1 / (1/30)) = 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>
    /// Names a point or click command can reach, filled only by Target(name, position); hand cards
    /// are reached by number instead, so they are not in here.
    /// </summary>
    public static readonly Dictionary<string, GameObject> targets = new Dictionary<string, GameObject>();
    static Transform root, prefabs;

    public static void Build()
    {
        // Emptied first so a second Build keeps no entries pointing at the objects of the first.
        targets.Clear();
        root = Make("Scene", null).transform;
        root.gameObject.SetActive(false);
        prefabs = Make("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);

        Make("Main Camera", root, new Vector3(0f, 10f, -10f)).AddComponent<Camera>();
        Make("Clock", root).AddComponent<Clock>();

        GameObject game = Make("GameManager", root);
        GameManager gameManager = game.AddComponent<GameManager>();
        gameManager.source = game.AddComponent<AudioSource>();
        gameManager.playerHit = Clip("playerHit");
        gameManager.deathParticles = game.AddComponent<ParticleSystem>();
        gameManager.fader = Make("Fader", root).AddComponent<Image>();
        // The fader starts fully transparent; Screen reports fading only once its alpha rises
        // above 0, shown as a percent, so 0.25 gives 25%.
        gameManager.fader.color = new Color(0f, 0f, 0f, 0f);

        GameObject sound = Make("SoundManager", root);
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        soundManager.music = sound.AddComponent<AudioSource>();
        soundManager.music.clip = Clip("music");
        soundManager.effects = sound.AddComponent<AudioSource>();
        soundManager.cardInsert = Clip("cardInsert");
        soundManager.lightOn = Clip("lightOn");
        soundManager.tutorialBuildA = Clip("tutorialBuildA");
        soundManager.tutorialBuildB = Clip("tutorialBuildB");

        CardManager cards = Make("CardManager", root).AddComponent<CardManager>();
        cards.handPanel = Make("Hand", root).transform;
        cards.magnifiedCard = CardFace("MagnifiedCard", root);
        // Hidden at start; Screen lists its texts only while it is active.
        cards.magnifiedCard.SetActive(false);
        cards.newCardPrefab = CardFace("HandCard", prefabs);
        // The lid starts where LidDown is; LidUp is the same point 1 unit higher.
        cards.lid = Make("Lid", root, new Vector3(8f, 0f, -6f)).transform;
        cards.lidDownPosition = Make("LidDown", root, new Vector3(8f, 0f, -6f)).transform;
        cards.lidUpPosition = Make("LidUp", root, new Vector3(8f, 1f, -6f)).transform;
        cards.cardPrefab = Make("Card3D", prefabs);
        cards.cardPrefabSpawnPoint = Make("CardSpawn", root, new Vector3(8f, 0f, -6f)).transform;
        // The 3D card's target point lies 2 units above and 2 toward -z from its spawn point.
        cards.cardPrefabTargetPoint = Make("CardTarget", root, new Vector3(8f, 2f, -8f)).transform;
        Make("PhysicalDeck", root).AddComponent<PhysicalDeck>().mngr = cards;

        GameObject cardSlotObject = Target("cardslot", new Vector3(6f, 0f, -5f));
        CardSlot cardSlot = cardSlotObject.AddComponent<CardSlot>();
        // SlotParts adds the highlight lights to the new slot's own lights list, so that list must
        // already exist once AddComponent returns.
        cardSlot.cardPrefab = SlotParts(cardSlotObject, cardSlot.lights);
        GameObject lightSlotObject = Target("lightslot", new Vector3(-6f, 0f, -5f));
        LightSlot lightSlot = lightSlotObject.AddComponent<LightSlot>();
        lightSlot.cardPrefab = SlotParts(lightSlotObject, lightSlot.lights);
        lightSlot.ledLightPrefab = Make("LED", prefabs);

        for (int i = 1; i <= 6; i++)
        {
            // Six board slots board1 to board6 at x = 2i - 7: i = 1 gives -5, i = 6 gives 5, two
            // units apart and centred on 0.
            GameObject boardSlot = Target("board" + i, new Vector3(2f * i - 7f, 0f, 0f));
            boardSlot.AddComponent<Renderer>();
            boardSlot.AddComponent<BoardSlot>();
        }
        Make("Robot", root, new Vector3(0f, 0f, -2f)).AddComponent<Robot>();

        // Each call makes an enemy prefab and its data; e.g. the Runner has 12 health and moves at
        // speed 1, four times the Scout's 0.25.
        EnemyData scout = Enemy("Scout", 10, 0.25f), crawler = Enemy("Crawler", 20, 0.5f), runner = Enemy("Runner", 12, 1f);
        EnemyData tank = Enemy("Tank", 60, 0.3f), boss = Enemy("Boss", 450, 0.25f);
        WaveManager waves = Make("WaveManager", root).AddComponent<WaveManager>();
        waves.wavePrefab = Make("Wave", prefabs);
        waves.wavePrefab.AddComponent<Wave>();
        // Two mirrored entries: SpawnA starts at x -15 on z 3 and SpawnB at x 15 on z -3, each
        // path crossing to the opposite x.
        waves.spawnPoints = new List<GameObject> { SpawnPoint("SpawnA", -15f, 3f), SpawnPoint("SpawnB", 15f, -3f) };
        // Eleven waves in order; the first sends two sub-waves of 3 Scouts and the last a single
        // Boss of 450 health.
        waves.waves = new List<WaveData>
        {
            Wave((scout, 3), (scout, 3)), Wave((crawler, 3)), Wave((crawler, 4)), Wave((runner, 3), (crawler, 3)),
            Wave((crawler, 5), (runner, 3)), Wave((tank, 2), (runner, 4)), Wave((crawler, 6), (tank, 2)),
            Wave((runner, 6), (tank, 3)), Wave((tank, 4), (runner, 6)), Wave((tank, 5), (crawler, 8)), Wave((boss, 1))
        };

        // Arguments are damage, range and slowDown; only the Frost Tower slows (0.5), while the
        // Laser trades a shorter range of 4 for damage 6.
        TowerCardData cannon = Tower("Cannon", "Hits the enemy furthest along.", 4, 5f, 0f);
        TowerCardData frost = Tower("Frost Tower", "Hits and slows the enemy furthest along.", 2, 5f, 0.5f);
        TowerCardData laser = Tower("Laser", "Hits hard at a short range.", 6, 4f, 0f);
        // Arguments are target, amount and cost: the Repair Kit's amount 0 restores full integrity
        // after 2 repair ticks, while the Patch adds 3 after 1 tick.
        RepairCardData kit = Repair("Repair Kit", RepairTarget.INTEGRITY, 0, 2), patch = Repair("Patch", RepairTarget.INTEGRITY, 3, 1);
        RepairCardData oil = Repair("Oil Can", RepairTarget.SPEED, 1, 1);
        // The lure light is a plain CardData marked special rather than a subclass.
        CardData light = Card<CardData>("Lure Light", "Put it in the light slot, then place the light on the board.");
        light.special = true;
        // Twenty entries built from seven data objects: the lure light appears 7 times, the Cannon
        // 4 times and the Patch once, so copies of a card share one data object.
        cards.initialCards = new List<CardData>
        {
            cannon, frost, kit, light, oil, cannon, light, laser, light, kit,
            frost, light, cannon, oil, light, laser, patch, light, cannon, light
        };

        GameObject board = Target("tutorial", new Vector3(0f, 5f, -8f));
        board.AddComponent<Image>();
        // Screen reads the tutorial's words from this child through GetComponentInChildren.
        Make("Text", board.transform).AddComponent<TextMeshProUGUI>();
        TutorialManager tutorial = board.AddComponent<TutorialManager>();
        tutorial.tutorialUI = board;
        tutorial.gameUI = Make("GameUI", root);
        tutorial.cardSlot = cardSlotObject;
        tutorial.lightSlot = lightSlotObject;
        tutorial.decorations = Make("Decorations", root);
        tutorial.decorations.SetActive(false);
        tutorial.source = board.AddComponent<AudioSource>();
        tutorial.talk = new[] { Clip("talkA"), Clip("talkB"), Clip("talkC") };
        // Step 11 has no text and ends the tutorial through its action; step 13's lambda starts
        // GameManager's fade coroutine on the GameManager itself.
        tutorial.texts = new List<TutorialText>
        {
            Step("Welcome! This robot builds your towers. Click this board to go on."),
            Step("Select a tower card in your hand, then click the card slot to feed it to the robot.", tutorial.ShowCardSlotAndDraw2),
            Step("Enemies are coming down the paths!", tutorial.CreateWave),
            Step("The robot wears down over time: watch its integrity and speed.", tutorial.StartDebuffs),
            Step("Feed the robot the repair card.", tutorial.DrawRepair),
            Step("The robot is repairing itself..."),
            Step("Put the light card in the light slot, then click a board slot to place the lure light.", tutorial.DrawLight),
            Step("The robot walks to the light to build its tower."),
            Step("The tower shoots the enemies in its range. Hold the line!"),
            Step("Well done! Click to begin the game."),
            Step("", tutorial.EndTutorial),
            Step("You won! The robot held the line. Click to finish."),
            Step("Goodbye.", () => gameManager.StartCoroutine(gameManager.FadeOut()))
        };

        // The cancel target's button calls CardManager.CancelSelection from its onClick listener.
        Target("cancel", new Vector3(8f, 0f, -9f)).AddComponent<Button>().onClick.AddListener(cards.CancelSelection);

        root.gameObject.SetActive(true);
        // One frame right after activation runs each new component's Start and first Update, so
        // the first Screen already shows the started scene.
        Frame.Step(FrameTime);
    }

    // Runs one command; an unknown one prints a line and changes nothing.
    public static bool Run(string line)
    {
        // Extra spaces are dropped, so "wait   2" still has two words; anything but exactly two
        // words is rejected.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Parsed with the invariant culture so 0.5 needs a dot on any machine; a negative or
        // unreadable number falls through to the unknown-command message.
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0f)
        {
            // Seconds are rounded to whole frames: wait 0.5 runs 15, and wait 0.01 runs none yet
            // still returns true; the loop also stops once the game has called Quit.
            for (int frames = (int)Math.Round(seconds / FrameTime); frames > 0 && !Frame.QuitCalled; frames--)
            {
                Frame.Step(FrameTime);
            }
            return true;
        }
        // Only point and click with one target word get here; Target resolves a number to a hand
        // card and any other word through targets.
        GameObject target = words.Length == 2 && (words[0] == "point" || words[0] == "click") ? Target(words[1]) : null;
        if (target == null)
        {
            Console.WriteLine("Unknown command or target: " + line + " (try point TARGET, click TARGET or wait SECONDS)");
            return false;
        }
        // Pointing and clicking share one Step, so the target gets its enter, over and click
        // messages in the same frame.
        Frame.Point(target);
        if (words[0] == "click")
        {
            Frame.Click();
        }
        Frame.Step(FrameTime);
        return true;
    }

    public static string Screen()
    {
        var lines = new List<string>();
        // The tutorial line appears only while the board is active in the hierarchy.
        if (TutorialManager.Instance.tutorialUI.activeInHierarchy)
        {
            lines.Add("Tutorial: " + TutorialManager.Instance.tutorialUI.GetComponentInChildren<TextMeshProUGUI>().text);
        }
        CardManager cards = CardManager.Instance;
        // Cards are numbered from 1 in hand order, the same numbers a command uses; while the hand
        // panel is inactive it reads hidden and numbers reach nothing.
        lines.Add("Hand: " + (cards.handPanel.gameObject.activeSelf
            ? string.Join(", ", Hand().Select((card, i) => $"{i + 1} {card.CardData.cardName}" + (card == cards.SelectedCard ? " (selected)" : "")))
            : "hidden"));
        if (cards.magnifiedCard.activeSelf)
        {
            lines.Add("Magnified: " + string.Join(" | ", Texts(cards.magnifiedCard.transform)));
        }
        Robot robot = Robot.Instance;
        lines.Add($"Robot: {robot.currentState}, integrity {robot.integrity}/{robot.maxIntegrity}, speed {robot.speed}/{robot.maxSpeed}"
            + (robot.waitingForLight ? ", waiting for a light" : ""));
        lines.Add("Card slot: " + (CardSlot.Instance.HasCard() ? "full" : "empty")
            + (LightSlot.Instance.isLightSelectable ? "; light ready: click a board slot" : ""));
        GameManager game = GameManager.Instance;
        // Each live enemy shows its health, its bar's fill as a percent (0.5 shows 50%) and the
        // yaw of the bar's canvas.
        lines.Add($"HP {game.playerHP}, wave {WaveManager.Instance.waveCounter}, enemies dead {game.enemiesDead}, alive: "
            + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Enemy>().Select(enemy => $"{enemy.gameObject.name} {enemy.health}"
                + $" (bar {enemy.healthBar.fillAmount:0%}, turned {enemy.healthBar.transform.parent.rotation.eulerAngles.y:0}°)")));
        lines.Add("Towers: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Tower>().Select(tower => $"{tower.gameObject.name} at {tower.transform.position}")));
        // Game over is read from the death particles playing, not from any flag.
        if (game.deathParticles.isPlaying)
        {
            lines.Add("GAME OVER");
        }
        if (game.fader.color.a > 0f)
        {
            lines.Add($"Fading to black: {game.fader.color.a:0%}");
        }
        return string.Join(Environment.NewLine, lines);
    }

    // The cards shown in the hand, in order.
    public static List<Card> Hand()
    {
        Transform hand = CardManager.Instance.handPanel;
        // Inactive children are skipped, so numbers count only the cards that are shown.
        return Enumerable.Range(0, hand.childCount).Select(hand.GetChild)
            .Where(child => child.gameObject.activeSelf).Select(child => child.GetComponent<Card>()).ToList();
    }

    static GameObject Target(string name)
    {
        // A number picks the hand card at that 1-based place, e.g. 3 is the third shown card; 0, a
        // number beyond the hand or a hidden hand gives null.
        if (int.TryParse(name, out int number))
        {
            List<Card> hand = Hand();
            return number >= 1 && number <= hand.Count && CardManager.Instance.handPanel.gameObject.activeSelf ? hand[number - 1].gameObject : null;
        }
        return targets.TryGetValue(name, out GameObject target) ? target : null;
    }

    /// <summary>
    /// Collects texts depth first, a part's own text before its children's; an inactive part and
    /// everything under it add nothing, since activeInHierarchy is false below it.
    /// </summary>
    static IEnumerable<string> Texts(Transform part)
    {
        TextMeshProUGUI text = part.GetComponent<TextMeshProUGUI>();
        IEnumerable<string> own = part.gameObject.activeInHierarchy && text != null ? new[] { text.text } : new string[0];
        return own.Concat(Enumerable.Range(0, part.childCount).SelectMany(i => Texts(part.GetChild(i))));
    }

    static GameObject Make(string name, Transform parent, Vector3 position = default)
    {
        var obj = new GameObject(name);
        // The parent is set before the position, so the given position is the world position
        // whatever the parent.
        obj.transform.parent = parent;
        obj.transform.position = position;
        return obj;
    }

    /// <summary>
    /// Registers a named target under root; reusing a name replaces the earlier entry.
    /// </summary>
    static GameObject Target(string name, Vector3 position) => targets[name] = Make(name, root, position);

    /// <summary>
    /// A clip with only a name and no sound data.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };

    // The card model that slides into the slot, and the slot's two highlight lights.
    static GameObject SlotParts(GameObject slot, List<Light> lights)
    {
        for (int i = 0; i < 2; i++)
        {
            GameObject light = Make("Light", slot.transform);
            lights.Add(light.AddComponent<Light>());
            light.SetActive(false);
        }
        // The card model sits 4 units above its slot and, like both lights, starts inactive.
        GameObject model = Make("CardModel", slot.transform, slot.transform.position + new Vector3(0f, 4f, 0f));
        model.SetActive(false);
        return model;
    }

    // The children that Card, TowerCard and RepairCard look up.
    static GameObject CardFace(string name, Transform parent)
    {
        GameObject card = Make(name, parent);
        card.AddComponent<Image>();
        Transform right = Make("RightPanel", card.transform).transform;
        Make("MainImage", right).AddComponent<Image>();
        Text("NameText", Make("NamePanel", right).transform);
        Text("DescriptionText", right);
        // All three left panels start inactive; a card type's FillData turns on its own, as
        // TowerCard does for the towers panel.
        Make("LeftPanelForLight", card.transform).SetActive(false);
        Transform towers = Make("LeftPanelForTowers", card.transform).transform;
        Text("DamageText", towers);
        Text("RangeText", towers);
        towers.gameObject.SetActive(false);
        Transform repair = Make("LeftPanelForRepair", card.transform).transform;
        Text("CostText", Make("Cost", repair).transform);
        Text("RepairTypeText", Make("RepairType", repair).transform);
        Text("RepairValueText", repair);
        repair.gameObject.SetActive(false);
        return card;
    }

    static void Text(string name, Transform parent) => Make(name, parent).AddComponent<TextMeshProUGUI>();

    static EnemyData Enemy(string name, int health, float speed)
    {
        GameObject prefab = Make(name, prefabs);
        Enemy enemy = prefab.AddComponent<Enemy>();
        GameObject canvas = Make("HealthCanvas", prefab.transform);
        canvas.AddComponent<Billboard>();
        // The bar hangs under a HealthCanvas with a Billboard, whose rotation Screen prints as the
        // enemy's turn.
        enemy.healthBar = Make("HealthBar", canvas.transform).AddComponent<Image>();
        EnemyData data = ScriptableObject.CreateInstance<EnemyData>();
        data.enemyName = name;
        data.health = health;
        data.speed = speed;
        data.enemyPrefab = prefab;
        return data;
    }

    // A spawn point whose path runs from it through the middle to the other side.
    static GameObject SpawnPoint(string name, float x, float z)
    {
        GameObject start = Make(name, root, new Vector3(x, 0f, z));
        // The path is the start, a Middle at x 0 and an End at -x, all on the start's z: SpawnA
        // runs (-15,0,3), (0,0,3), (15,0,3).
        start.AddComponent<SpawnPoint>().pathPoints = new List<Transform>
        {
            start.transform, Make("Middle", start.transform, new Vector3(0f, 0f, z)).transform, Make("End", start.transform, new Vector3(-x, 0f, z)).transform
        };
        return start;
    }

    static WaveData Wave(params (EnemyData enemy, int amount)[] subWaves)
    {
        WaveData wave = ScriptableObject.CreateInstance<WaveData>();
        // Each (enemy, amount) pair becomes one SubWaveData, kept in the order given.
        wave.subWaves = subWaves.Select(sub => new SubWaveData { enemyData = sub.enemy, amount = sub.amount }).ToList();
        return wave;
    }

    static TowerCardData Tower(string name, string description, int damage, float range, float slowDown)
    {
        TowerCardData data = Card<TowerCardData>(name, description);
        data.damage = damage;
        data.range = range;
        data.slowDown = slowDown;
        // Each tower card gets its own inactive prefab, named after the card, carrying the Tower
        // component that Robot fills from the data.
        data.towerPrefab = Make(name, prefabs);
        data.towerPrefab.AddComponent<Tower>();
        return data;
    }

    static RepairCardData Repair(string name, RepairTarget target, int amount, int cost)
    {
        // The description follows the target: an INTEGRITY card says integrity, any other says
        // speed.
        RepairCardData data = Card<RepairCardData>(name, "The robot repairs its " + (target == RepairTarget.INTEGRITY ? "integrity." : "speed."));
        data.repairTarget = target;
        data.amount = amount;
        data.cost = cost;
        return data;
    }

    static T Card<T>(string name, string description) where T : CardData
    {
        T data = ScriptableObject.CreateInstance<T>();
        data.cardName = name;
        data.description = description;
        return data;
    }

    static TutorialText Step(string text, UnityAction function = null)
    {
        // The event is always created, even with no listener, so every step's function can be
        // invoked without a null check.
        var step = new TutorialText { text = text, function = new UnityEvent() };
        if (function != null)
        {
            step.function.AddListener(function);
        }
        return step;
    }
}
