/*
 * Drives the game's scene through xUnit facts, mostly as a player would: Run feeds text commands
 * to Scene.Run, such as clicking a card by its number or a named target, pointing at one, or
 * waiting some seconds. Some tests also call managers, enemies or the robot directly, then assert
 * on what results. xUnit runs the constructor anew for each fact: it calls Frame.DestroyAll,
 * zeroes Clock.TicksElapsed, sets Clock's private static stop field to false by reflection and
 * calls Scene.Build, and Dispose calls Frame.DestroyAll again. That state is static, so the
 * assembly attribute turns off parallel runs. Helpers read the hand's card names, spawn an enemy
 * from wave data and play the tutorial to its light step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

// The stand-in for Unity holds static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the start program's scene with its commands, as a player would.
public class GameTests : System.IDisposable
{
    public GameTests()
    {
        Frame.DestroyAll();
        Clock.TicksElapsed = 0;
        typeof(Clock).GetField("stop", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Scene.Build();
    }

    public void Dispose() => Frame.DestroyAll();

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            // The command is the assertion's message, so a command that Scene.Run refuses is named
            // in the failure, and no later command runs.
            Assert.True(Scene.Run(command), command);
        }
    }

    /// <summary>
    /// Names come in Scene.Hand's order, which is also the order click commands number the cards
    /// by: click 1 selects Hand()[0].
    /// </summary>
    static string[] HandNames() => Scene.Hand().Select(card => card.CardData.cardName).ToArray();
    static TutorialManager Tutorial => TutorialManager.Instance;
    static Robot Robot => Robot.Instance;

    // Spawns an enemy at a spawn point, as Wave does.
    static Enemy Spawn(EnemyData data, Vector3 position)
    {
        // Spawn point 0 is only passed to FillData; the enemy starts at the given position, so a
        // test can place it anywhere on the board.
        GameObject spawnPoint = WaveManager.Instance.spawnPoints[0];
        Enemy enemy = Object.Instantiate(data.enemyPrefab, position, Quaternion.identity).GetComponent<Enemy>();
        enemy.FillData(data, spawnPoint.GetComponent<SpawnPoint>());
        return enemy;
    }

    /// <summary>
    /// The index counts from 0 into WaveManager.waves, and only the first sub-wave's enemy is
    /// taken.
    /// </summary>
    static EnemyData EnemyOfWave(int wave) => WaveManager.Instance.waves[wave].subWaves[0].enemyData;

    // The tutorial up to the light step: the robot holds a tower card and the repair is done.
    static void PlayTutorialToTheLight()
    {
        // Card 1, the Cannon, goes into the card slot; thirteen seconds later the second card in
        // hand goes in too, and three seconds after that progress must be 6.
        Run("click tutorial", "wait 2", "click 1", "click cardslot", "wait 13", "click 2", "click cardslot", "wait 3");
        Assert.Equal(6, Tutorial.progress);
    }

    [Fact]
    public void Tutorial_StepsRunTheirFunctions_ClicksWaitWhileDisabled()
    {
        // Two seconds after starting, step 1 has shown the card slot and dealt the deck's first
        // two cards.
        Run("click tutorial", "wait 2");
        Assert.Equal(1, Tutorial.progress);
        Assert.True(Tutorial.cardSlot.activeSelf);
        Assert.Equal(new[] { "Cannon", "Frost Tower" }, HandNames());

        // Step 1 waits for a card in the slot, so another click on the tutorial panel leaves
        // progress at 1.
        Run("click tutorial");
        Assert.Equal(1, Tutorial.progress);

        Run("click 1", "click cardslot");
        Assert.Equal(2, Tutorial.progress);
        // Placing the Cannon moves the tutorial to step 2, while waveCounter is still 0.
        Assert.Equal(0, WaveManager.Instance.waveCounter);

        // Thirteen seconds carry the tutorial two steps further, to 4; by then the game UI is
        // shown and the last card in hand is a Repair Kit.
        Run("wait 13");
        Assert.Equal(4, Tutorial.progress);
        Assert.True(Tutorial.gameUI.activeSelf);
        Assert.Equal("Repair Kit", HandNames().Last());
    }

    [Fact]
    public void Draw_DealsTheDeckInOrderAsTypedCards_AndNothingFromAnEmptyDeck()
    {
        CardManager cards = CardManager.Instance;
        // Cards arrive over time: 0.2 seconds in, the lid is above its down position, and after 4
        // seconds all five are in hand.
        cards.Draw(5);
        Run("wait 0.2");
        Assert.True(cards.lid.position.y > cards.lidDownPosition.position.y);
        Run("wait 4");
        List<Card> hand = Scene.Hand();
        Assert.Equal(new[] { "Cannon", "Frost Tower", "Repair Kit", "Lure Light", "Oil Can" }, HandNames());
        // Lure Light is a plain Card, while Repair Kit and Oil Can are both RepairCard; each type
        // fills its own panel, such as the Cannon's damage 4 and the Repair Kit's MAX.
        Assert.Equal(new[] { typeof(TowerCard), typeof(TowerCard), typeof(RepairCard), typeof(Card), typeof(RepairCard) }, hand.Select(card => card.GetType()));
        Assert.Equal("4", hand[0].transform.Find("LeftPanelForTowers/DamageText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("MAX", hand[2].transform.Find("LeftPanelForRepair/RepairValueText").GetComponent<TextMeshProUGUI>().text);
        Assert.True(hand[3].transform.Find("LeftPanelForLight").gameObject.activeSelf);

        // Asking for 20 more leaves 20 in hand, not 25; a further Draw(1) adds none, and 0.2
        // seconds later the lid is still at its down position.
        cards.Draw(20);
        Run("wait 12");
        Assert.Equal(20, Scene.Hand().Count);
        cards.Draw(1);
        Run("wait 0.2");
        Assert.Equal(cards.lidDownPosition.position.y, cards.lid.position.y);
        Assert.Equal(20, Scene.Hand().Count);
    }

    [Fact]
    public void Hover_MagnifiesTheCard_ClickSelectsIt_CancelClearsIt()
    {
        CardManager cards = CardManager.Instance;
        cards.Draw(2);
        // Pointing at card 1 scales it to 1.05 and makes it the magnified card.
        Run("wait 2", "point 1");
        Assert.Equal(1.05f, Scene.Hand()[0].transform.localScale.x);
        Assert.Equal("Cannon", cards.magnifiedCard.GetComponent<Card>().CardData.cardName);

        // While a card is selected, pointing at another leaves the magnification on the selected
        // card, which is tinted green.
        Run("click 1", "point 2");
        Assert.Equal(Scene.Hand()[0], cards.SelectedCard);
        Assert.Equal(Color.green, cards.SelectedCard.GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal("Cannon", cards.magnifiedCard.GetComponent<Card>().CardData.cardName);

        // Cancel clears the selection and its green tint, after which pointing at card 2 magnifies
        // the Frost Tower.
        Run("click cancel", "point 2");
        Assert.Null(cards.SelectedCard);
        Assert.Equal(Color.white, Scene.Hand()[0].GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal("Frost Tower", cards.magnifiedCard.GetComponent<Card>().CardData.cardName);
    }

    [Fact]
    public void CardSlot_TakesASelectedTowerCard_NotALightCard_NorASecondCard()
    {
        // The tutorial and Draw(2) give a hand of Cannon, Frost Tower, Repair Kit and Lure Light,
        // so card 4 is the Lure Light; the robot is destroyed first, so no robot is left to take a
        // card out of the slot before HasCard is checked.
        Run("click tutorial");
        CardManager.Instance.Draw(2);
        Object.DestroyImmediate(Robot.gameObject);
        Run("wait 3", "click 4", "click cardslot");
        Assert.False(CardSlot.Instance.HasCard());
        Assert.Equal(4, Scene.Hand().Count);

        Run("click 1", "click cardslot");
        Assert.True(CardSlot.Instance.HasCard());
        Assert.True(CardSlot.Instance.cardPrefab.activeSelf);
        Assert.Equal(new[] { "Frost Tower", "Repair Kit", "Lure Light" }, HandNames());

        // With the Cannon still in the slot, the Frost Tower, now card 1, is refused and the hand
        // keeps three cards.
        Run("click 1", "click cardslot");
        Assert.Equal(3, Scene.Hand().Count);
    }

    [Fact]
    public void Robot_TakesATowerCardAndWaitsForALight_TakesARepairCardAndRepairs()
    {
        Run("click tutorial");
        CardManager.Instance.Draw(1);
        // Within a second the robot takes the Cannon out of the slot and then waits for a light.
        Run("wait 3", "click 1", "click cardslot", "wait 1");
        Assert.False(CardSlot.Instance.HasCard());
        Assert.Equal(Robot.RobotStates.DrawingCards, Robot.currentState);
        Assert.True(Robot.waitingForLight);

        // With the Cannon gone, card 2 is the Repair Kit; one second after it goes in, the repair
        // is under way, and by 2.5 seconds it is over, with integrity raised from 5 to 10.
        Robot.integrity = 5;
        Run("click 2", "click cardslot", "wait 1");
        Assert.Equal(Robot.RobotStates.Repairing, Robot.currentState);
        Run("wait 1.5");
        Assert.Equal(Robot.RobotStates.DrawingCards, Robot.currentState);
        Assert.Equal(10, Robot.integrity);
    }

    [Fact]
    public void LightSlot_LetsOneLureLightBePlaced_AndTheRobotBuildsItsTowerThere()
    {
        PlayTutorialToTheLight();
        // Putting card 2 in the light slot makes lights placeable, and pointing at board3 tints
        // that tile green.
        Run("click 2", "click lightslot", "point board3");
        Assert.True(LightSlot.Instance.isLightSelectable);
        Assert.Equal(Color.green, Scene.targets["board3"].GetComponent<Renderer>().material.color);

        // The light goes to board3; the later click on board5 doesn't move it, and the robot sets
        // off to build.
        Run("click board3", "click board5");
        Vector3 board3 = Scene.targets["board3"].transform.position;
        Assert.Equal(board3, Robot.LED.transform.position);
        Assert.Equal(Robot.RobotStates.GoingToBuild, Robot.currentState);
        Assert.Equal(7, Tutorial.progress);

        // Within four seconds the light is gone, the robot is back on patrol, and the only tower
        // stands on board3.
        Run("wait 4");
        // Compared with == rather than Assert.Null, because only the overloaded operator counts a
        // destroyed object as null.
        Assert.True(Robot.LED == null);
        Assert.Equal(Robot.RobotStates.Patrol, Robot.currentState);
        Assert.Equal(board3, Object.FindObjectsOfType<Tower>().Single().transform.position);
        Assert.Equal(8, Tutorial.progress);
    }

    [Fact]
    public void Tower_HitsTheEnemyFurthestAlong_SlowsIt_AndKillsIt()
    {
        // Two wave-1 enemies start at x -2 and x 1 on the same row and move for 0.6 seconds before
        // any tower exists.
        Enemy behind = Spawn(EnemyOfWave(1), new Vector3(-2f, 0f, 3f)), ahead = Spawn(EnemyOfWave(1), new Vector3(1f, 0f, 3f));
        Run("wait 0.6");
        // Fresh data overrides the Frost Tower prefab's stats: 5 damage, range 5 and a slow of
        // 0.5.
        TowerCardData data = ScriptableObject.CreateInstance<TowerCardData>();
        data.damage = 5;
        data.range = 5f;
        data.slowDown = 0.5f;
        GameObject frostTower = ((TowerCardData)CardManager.Instance.initialCards[1]).towerPrefab;
        Object.Instantiate(frostTower, new Vector3(0f, 0f, 1f), Quaternion.identity).GetComponent<Tower>().FillData(data);
        Run("wait 0.6");
        // In 0.6 seconds the tower hits only the enemy named ahead, once: 20 less 5 is 15, a bar
        // of 15/20 = 0.75, and its slow is 0.5.
        Assert.Equal(15, ahead.health);
        Assert.Equal(0.75f, ahead.healthBar.fillAmount);
        Assert.Equal(0.5f, ahead.slowDown);
        Assert.Equal(20, behind.health);

        // Two seconds later that enemy is dead and counted, and the tower has started on the other
        // one.
        Run("wait 2");
        Assert.True(ahead == null);
        Assert.Equal(1, GameManager.Instance.enemiesDead);
        Assert.True(behind.health < 20);
    }

    [Fact]
    public void SlowedEnemy_GetsItsOldSpeedBack()
    {
        Enemy enemy = Spawn(EnemyOfWave(1), WaveManager.Instance.spawnPoints[0].transform.position);
        // The speed field is private, so reflection reads it; slowing by 0.5 halves it from 0.5 to
        // 0.25, and 4.5 seconds later it is back, with slowDown at 0.
        FieldInfo speed = typeof(Enemy).GetField("speed", BindingFlags.NonPublic | BindingFlags.Instance);
        enemy.SlowDown(0.5f);
        Assert.Equal(0.25f, speed.GetValue(enemy));
        Run("wait 4.5");
        Assert.Equal(0.5f, speed.GetValue(enemy));
        Assert.Equal(0f, enemy.slowDown);
    }

    [Fact]
    public void Waves_ComeOnTheClock_SpawnOnOddTicks_AndDrawThreeCards()
    {
        // A high HP keeps the game from ending during the 450 ticks stepped through.
        GameManager.Instance.playerHP = 1000;
        WaveManager waves = WaveManager.Instance;
        waves.CreateWave(true);
        waves.StartGame();
        var waveTicks = new List<int> { 0 };
        var spawnTicks = new List<int>();
        int enemies = 0, handAfterTheSecondWave = 0;
        // Tick 0 stands for the first wave; each time waveCounter reaches the list's size plus
        // one, the tick relative to startGameTick is added.
        while (Clock.TicksElapsed - waves.startGameTick < 450)
        {
            Frame.Step(Scene.FrameTime);
            if (waves.waveCounter == waveTicks.Count + 1)
            {
                waveTicks.Add(Clock.TicksElapsed - waves.startGameTick);
            }
            // Only the first 20 absolute ticks are watched, and each frame in which the enemy
            // count grew adds one tick, so enemies appearing together in one frame add a single
            // entry.
            if (Clock.TicksElapsed < 20 && Object.FindObjectsOfType<Enemy>().Length > enemies)
            {
                spawnTicks.Add(Clock.TicksElapsed);
                enemies++;
            }
            // Read at tick 60 after the start, ten ticks after the second wave began at 50.
            if (Clock.TicksElapsed - waves.startGameTick == 60)
            {
                handAfterTheSecondWave = Scene.Hand().Count;
            }
        }
        // Waves come every 50 ticks up to 200, then at 260 and 280, then every 35.
        Assert.Equal(new[] { 0, 50, 100, 150, 200, 260, 280, 315, 350, 385 }, waveTicks);
        Assert.True(spawnTicks.Count >= 3);
        Assert.Equal(3, handAfterTheSecondWave);
        // Checked on absolute ticks, not on ticks since the start.
        Assert.All(spawnTicks, tick => Assert.Equal(1, tick % 2));
    }

    [Fact]
    public void Waves_AnEarlierWavesSubWaveEnding_DoesNotStartTheNextSubWaveOfTheNewOne()
    {
        WaveManager waves = WaveManager.Instance;
        // waveCounter is set to 2 before two waves are created back to back; 4.6 seconds later
        // subWaveCounter must still be 1.
        waves.waveCounter = 2;
        waves.CreateWave(true);
        waves.CreateWave(true);
        Run("wait 4.6");
        Assert.Equal(1, waves.subWaveCounter);
    }

    [Fact]
    public void PathEnd_HurtsThePlayer_AndZeroHpIsGameOver()
    {
        GameManager game = GameManager.Instance;
        // With 1 HP, the first enemy to reach the end is enough; the music is faded in first so
        // that its stopping can be seen.
        game.playerHP = 1;
        SoundManager.Instance.FadeMusicIn();
        Enemy runner = Spawn(EnemyOfWave(3), WaveManager.Instance.spawnPoints[0].transform.position);
        Run("wait 7.6");
        Assert.InRange(runner.transform.position.x, -2f, 2f);
        // Eight seconds later HP is 0, no Clock object is left, the music has stopped, the death
        // particles play and the hand is hidden.
        Run("wait 8");
        Assert.Equal(0, game.playerHP);
        Assert.Empty(Object.FindObjectsOfType<Clock>());
        Assert.False(SoundManager.Instance.music.isPlaying);
        Assert.True(game.deathParticles.isPlaying);
        Assert.False(CardManager.Instance.handPanel.gameObject.activeSelf);
        // QuitCalled turns true only between 18 and 20 seconds after that.
        Run("wait 18");
        Assert.False(Frame.QuitCalled);
        Run("wait 2");
        Assert.True(Frame.QuitCalled);
    }

    [Fact]
    public void EndTutorial_FadesTheMusicIn_AndStartsTheGame()
    {
        // At progress 9 the next tutorial click is the last; after 1 second the music is mid-fade,
        // between 0.4 and 0.6, and after 3 more it is at 1 with five cards dealt and enemies out.
        Tutorial.progress = 9;
        Run("click tutorial", "wait 1");
        Assert.False(Tutorial.tutorialUI.activeSelf);
        Assert.True(SoundManager.Instance.music.isPlaying);
        Assert.InRange(SoundManager.Instance.music.volume, 0.4f, 0.6f);
        Run("wait 3");
        Assert.Equal(1f, SoundManager.Instance.music.volume);
        Assert.Equal(5, Scene.Hand().Count);
        Assert.Equal(0, WaveManager.Instance.waveCounter);
        Assert.NotEmpty(Object.FindObjectsOfType<Enemy>());
    }

    [Fact]
    public void KilledBoss_EndsTheGame_AndTheLastStepFadesOut()
    {
        // The wave-10 enemy takes 450 damage as soon as it spawns; with no wait, the tutorial UI
        // is back at step 11 and the hand is hidden.
        Tutorial.progress = 9;
        Run("click tutorial");
        Spawn(EnemyOfWave(10), WaveManager.Instance.spawnPoints[0].transform.position).DamageSelf(450);
        Assert.True(Tutorial.tutorialUI.activeSelf);
        Assert.Equal(11, Tutorial.progress);
        Assert.False(CardManager.Instance.handPanel.gameObject.activeSelf);

        // Another tutorial click starts the fade: part-way at 3.5 seconds, fully black 4 seconds
        // later, and QuitCalled is set within 3 more seconds.
        Run("click tutorial", "wait 3.5");
        Assert.InRange(GameManager.Instance.fader.color.a, 0.1f, 0.9f);
        Run("wait 4");
        Assert.Equal(Color.black, GameManager.Instance.fader.color);
        Assert.False(Frame.QuitCalled);
        Run("wait 3");
        Assert.True(Frame.QuitCalled);
    }

    [Fact]
    public void BossAtThePathEnd_HurtsFive_AndEndsTheGame()
    {
        // A copy of the wave-10 enemy's data with health 450 but speed 1 reaches the end within 16
        // seconds; the player is left with 5 HP and the tutorial moves to step 11.
        Tutorial.progress = 10;
        EnemyData fastBoss = ScriptableObject.CreateInstance<EnemyData>();
        fastBoss.health = 450;
        fastBoss.speed = 1f;
        fastBoss.enemyPrefab = EnemyOfWave(10).enemyPrefab;
        Spawn(fastBoss, WaveManager.Instance.spawnPoints[0].transform.position);
        Run("wait 16");
        Assert.Equal(5, GameManager.Instance.playerHP);
        Assert.Equal(11, Tutorial.progress);
        Assert.True(Tutorial.tutorialUI.activeSelf);
    }

    [Fact]
    public void RobotWear_ComesOnTheClock_AndRepairCardsRestoreBoth()
    {
        // In 10.2 seconds the wear lowers integrity to 8 and speed to 1.5.
        Robot.StartDebuffs();
        Run("wait 10.2");
        Assert.Equal(8, Robot.integrity);
        Assert.Equal(1.5f, Robot.speed);

        // Draw(5) deals Cannon, Frost Tower, Repair Kit, Lure Light and Oil Can; card 3 is the
        // Repair Kit, and once it leaves, card 4 is the Oil Can; between them they bring integrity
        // to 10 and speed to 2.
        CardSlot.Instance.gameObject.SetActive(true);
        CardManager.Instance.Draw(5);
        Run("wait 4", "click 3", "click cardslot", "wait 2", "click 4", "click cardslot", "wait 1.2");
        Assert.Equal(10, Robot.integrity);
        Assert.Equal(2f, Robot.speed);

        // Starting from 0 integrity and 0.1 speed, five more seconds of wear leave both at 0, not
        // below it.
        Robot.integrity = 0;
        Robot.speed = 0.1f;
        Run("wait 5");
        Assert.Equal(0, Robot.integrity);
        Assert.Equal(0f, Robot.speed);
    }

    [Fact]
    public void Billboard_TurnsAboutTheVerticalAxisToFaceTheCamera()
    {
        // One 0.1-second wait lets the component turn; Assert.Equal compares floats exactly, so
        // the angles must be exactly 0, 90 and 0 after wrapping into [0, 360).
        var billboard = new GameObject("Billboard");
        billboard.transform.position = new Vector3(-10f, 0f, -10f);
        billboard.AddComponent<Billboard>();
        Run("wait 0.1");
        Assert.Equal(new Vector3(0f, 90f, 0f), billboard.transform.rotation.eulerAngles);
    }

    [Fact]
    public void PhoneNumberValidator_FormatsDigits_AndRefusesOthers()
    {
        var validator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
        string text = "";
        int pos = 0;
        // Each digit is accepted and returned as typed, while text grows into the formatted
        // number; pos is passed by reference along with it.
        foreach (char digit in "1234567890")
        {
            Assert.Equal(digit, validator.Validate(ref text, ref pos, digit));
        }
        Assert.Equal("(123) 456-7890", text);
        // A letter gives char 0 and leaves the text unchanged.
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'a'));
        Assert.Equal("(123) 456-7890", text);
    }

    [Fact]
    public void DropdownSample_ShowsBothValues_OrTheError()
    {
        var sample = new GameObject("Sample").AddComponent<DropdownSample>();
        var text = sample.gameObject.AddComponent<TextMeshProUGUI>();
        var without = new GameObject("A").AddComponent<TMP_Dropdown>();
        var with = new GameObject("B").AddComponent<TMP_Dropdown>();
        // The three fields are private, so reflection sets the output text and both dropdowns.
        foreach ((string field, object value) in new (string, object)[] { ("text", text), ("dropdownWithoutPlaceholder", without), ("dropdownWithPlaceholder", with) })
        {
            typeof(DropdownSample).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sample, value);
        }
        without.value = 1;
        with.value = 2;
        // Values 1 and 2 are shown together; -1 on the dropdown with a placeholder gives the error
        // instead.
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n1 - 2", text.text);
        with.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
