/*
 * Drives the hospital scene through button clicks, mouse moves, key presses and timed waits, then
 * checks the singleton managers' fields and the "[sound] name" lines captured from the console.
 * Open must come before Back, because the back room only fills once a patient is at the desk. Pick
 * presses on the stacked items once Back has run. Score and Reaction skip the UI: they set manager
 * fields directly and call one scoring or reaction method, so their rules can be checked one case
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using DoctorGame;
using JalroFen.Frame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HospitalTests : SceneTest
{
    /// <summary>
    /// The base constructor sends console output to a buffer and builds a fresh "hospital" scene
    /// for each test. Dispose quits the scene afterwards.
    /// </summary>
    public HospitalTests() : base("hospital")
    {
    }

    /// <summary>
    /// These are read on every access instead of cached, because the singleton test shows that
    /// instance yields a new object after Application.Quit.
    /// </summary>
    private static DoctorGameManager game => DoctorGameManager.instance;
    private static DoctorCureObjectManager cure => DoctorCureObjectManager.instance;
    private static DoctorUIManager ui => DoctorUIManager.instance;

    /// <summary>
    /// The doors open and a patient walks to the desk.
    /// </summary>
    private static void Open() => Run("click Start", "wait 10");

    /// <summary>
    /// The 8-second wait lets the camera reach x 20, as the GoToBack test asserts.
    /// </summary>
    private static void Back() => Run("click GoToBack", "wait 8");

    /// <summary>
    /// The items lie stacked at CreatePoint (16, -1): this pixel while the camera is at x 20.
    /// </summary>
    private static void Pick(int times)
    {
        // The wait runs frames after the move, so that hover detection picks the item under the
        // pointer before any press.
        Run("mouse 528 432", "wait 0.1");
        // Each press drops one item into the cup, so `times` presses at the same pixel take that
        // many items, capped at chooseMax.
        for (int i = 0; i < times; i++)
            Run("press Mouse0");
        Run("wait 0.1");
    }

    [Fact]
    public void TablesLoadAtStart()
    {
        Assert.Equal(4, game.PatientDataList.Count);
        var patient = game.PatientDataList[0];
        Assert.Equal(new[] { "patient01_sick", "patient01_happy" }, patient.textureObj.Select(t => t.name));
        Assert.Equal("patient01_happy", patient.happySound.name);
        Assert.Equal("patient01_showup", patient.showUpSound.name);
        // Patient 1 has no happy sound of its own. ReactionBands and the full-cure test expect
        // sound_Happy3 in its place.
        Assert.Null(game.PatientDataList[1].happySound);
        Assert.Equal(DiseaseType.ByItemId, game.DiseaseDataList[1].diseaseType);
        Assert.Equal(2, game.DiseaseDataList[0].cureObjects[0].count);
        Assert.Equal(ItemType.Fruit, game.ItemDataList[2].itemType);
        // Each item's icon asset is resolved from its iconName.
        Assert.All(game.ItemDataList, item => Assert.Equal(item.iconName, item.icon.name));
    }

    [Fact]
    public void StartOpensTheDoorsAndAPatientComesToTheDesk()
    {
        Open();
        Assert.False(ui.btn_Start.gameObject.activeSelf);
        Assert.False(game.door_R.gameObject.activeSelf);
        // The doors slide out to ±1080, and the right door is then hidden.
        Assert.Equal(1080f, game.door_R.localPosition.x);
        Assert.Equal(-1080f, game.door_L.localPosition.x);
        // The patient sprite starts as the first texture, the sick one.
        Assert.Equal(game.currentPatient.textureName[0], game.render_Patient.sprite.name);
        Assert.Equal(game.currentDisease.description, ui.diseaseText.text);
        Assert.True(ui.diseaseTextObj.activeSelf && ui.btn_GoToBack.gameObject.activeSelf && ui.btn_Over.gameObject.activeSelf);
    }

    [Fact]
    public void GoToBackLaysTheCureItemsFirst()
    {
        Open();
        Back();
        Assert.Equal(20f, Camera.main.transform.position.x);
        Assert.Equal(10f, game.render_Player.transform.parent.localPosition.x);
        // Each cure entry is expanded into one id per count. For example, {objectId 2, count 2}
        // becomes [2, 2].
        var cureIds = game.currentDisease.cureObjects.SelectMany(c => Enumerable.Repeat(c.objectId, c.count)).ToList();
        Assert.Equal(20, cure.createdItemList.Count);
        // Only the first items are pinned to the cure ids, in order. The rest of the 20 are
        // checked only for colour.
        Assert.Equal(cureIds, cure.createdItemList.Take(cureIds.Count).Select(item => item.GetComponent<CureItem>().ItemData.itemId));
        Assert.All(cure.createdItemList, item => Assert.Contains(item.GetComponent<SpriteRenderer>().color, cure.itemBgColors));
        Assert.True(ui.btn_GoToFront.gameObject.activeSelf);
        Assert.False(ui.btn_Shake.gameObject.activeSelf);
    }

    [Fact]
    public void PointingNamesAnItemAndMouse0DropsItInTheCup()
    {
        Open();
        Back();
        // This is the same pixel that Pick uses. The item under it is createdItemList[0].
        Run("mouse 528 432", "wait 0.1");
        var first = cure.createdItemList[0];
        Assert.True(ui.itemNamePanel.activeSelf);
        Assert.Equal(first.GetComponent<CureItem>().ItemData.itemName, ui.itemNamePanel.GetComponentInChildren<Text>().text);
        Run("press Mouse0", "wait 0.1");
        Assert.Single(cure.chosenItemList);
        Assert.False(first.activeSelf);
        // The pick sound plays before the ice sound.
        Assert.Contains("[sound] sound_PickIce\n[sound] sound_Ice\n", Output);
        Assert.True(ui.btn_Shake.gameObject.activeSelf);
        // Moving the pointer off every item hides the name panel.
        Run("mouse 0 0", "wait 0.1");
        Assert.False(ui.itemNamePanel.activeSelf);
    }

    [Fact]
    public void ShakeReadiesTheCureAndReturnsToTheFront()
    {
        Open();
        Back();
        Pick(1);
        Run("click Shake");
        Assert.True(cure._animatorCup.GetBool("Shake"));
        Assert.Contains(cure._candyRender.color, cure.itemBgColors);
        // The cure becomes ready between 4.9 and 5.1 seconds after Shake. The camera is back at
        // the front by about 11.1 seconds.
        Run("wait 4.9");
        Assert.False(cure.cureItemReady);
        Run("wait 0.2");
        Assert.True(cure.cureItemReady);
        Run("wait 6");
        Assert.Equal(0f, Camera.main.transform.position.x);
    }

    [Fact]
    public void AFullCureScores150AndTheNextPatientComes()
    {
        Open();
        var first = game.currentPatient;
        Back();
        // The first laid items are the cure ids in order, so picking exactly their total count
        // fills the cup with the full cure.
        Pick(game.currentDisease.cureObjects.Sum(c => c.count));
        Run("click Shake", "wait 14.5");
        Assert.Equal(150f, cure.currentScore);
        Assert.True(game.happyParticle.activeSelf);
        // A patient without a happySound falls back to sound_Happy3.
        Assert.Contains("[sound] " + (first.happySound?.name ?? "sound_Happy3"), Output);
        // After 13 more seconds, a different patient object is at the desk.
        Run("wait 13");
        Assert.NotSame(first, game.currentPatient);
        Assert.True(ui.btn_Over.gameObject.activeSelf);
    }

    [Fact]
    public void GoToFrontWithoutACureShowsTheDeskAgain()
    {
        Open();
        Back();
        Run("click GoToFront", "wait 6");
        Assert.Equal(0f, Camera.main.transform.position.x);
        Assert.Equal(0f, game.render_Player.transform.parent.localPosition.x);
        Assert.True(ui.diseaseTextObj.activeSelf && ui.btn_GoToBack.gameObject.activeSelf && ui.btn_Over.gameObject.activeSelf);
    }

    [Fact]
    public void OverClosesTheHospitalAndShowsTheScoreCut()
    {
        Open();
        // A score of 75.9 shows as "75", so the count is truncated, not rounded.
        cure.currentScore = 75.9f;
        Run("click Over", "wait 8");
        Assert.True(game.door_R.gameObject.activeSelf);
        Assert.Equal(0f, game.door_R.localPosition.x);
        Assert.True(ui.resultPanel.activeSelf);
        Assert.Equal("75", ui.happyCount.text);
        Assert.True(ui.btn_Start.gameObject.activeSelf);
        // Five seconds after the result panel appears, the current patient is cleared.
        Run("wait 5");
        Assert.Null(game.currentPatient);
    }

    [Fact]
    public void ClicksSoundThroughTheOneSource()
    {
        Open();
        // No wait is needed, because the click sounds are written at once. Start gave btn_Start
        // and GoToBack gave btn_Click.
        Run("click GoToBack");
        Assert.Contains("[sound] btn_Start\n", Output);
        Assert.Contains("[sound] btn_Click\n", Output);
    }

    /// <summary>
    /// This sets up patient 1, the disease by diseaseId and the chosen items by itemId. It zeroes
    /// the score and then runs CheckCureScore alone.
    /// </summary>
    private float Score(int diseaseId, params int[] itemIds)
    {
        game.currentPatient = game.PatientDataList[1];
        game.currentDisease = game.DiseaseDataList.Find(d => d.diseaseId == diseaseId);
        cure.chosenItemList = itemIds.Select(id => game.ItemDataList.Find(i => i.itemId == id)).ToList();
        cure.currentScore = 0;
        cure.CheckCureScore();
        return cure.currentScore;
    }

    [Fact]
    public void CureScoreRules()
    {
        // Hunger (by id) needs Bread 2 and Cookie 5 twice; Cold (by type) two drinks and a fruit.
        Assert.Equal(200f / 3, Score(2, 2, 5), 3);
        // A full match in any order scores 150. Extra items beyond the need, as in 2,5,5,5,2,
        // still score 150. Three Cookies match only two of the three needs, which gives the same
        // 200/3 as 2,5.
        Assert.Equal(150f, Score(2, 5, 2, 5));
        Assert.Equal(150f, Score(2, 2, 5, 5, 5, 2));
        Assert.Equal(200f / 3, Score(2, 5, 5, 5), 3);
        Assert.Equal(150f, Score(1, 4, 4, 6));
    }

    private string Reaction(float percent)
    {
        // The output length is recorded before the call, so only the lines that this reaction
        // printed are returned.
        int before = Output.Length;
        game.PatientReaction(percent);
        return Output.Substring(before);
    }

    [Fact]
    public void ReactionBands()
    {
        var patient = game.currentPatient = game.PatientDataList[1];
        game.render_Patient.sprite = patient.textureObj[0];
        // Below 0.5, the reaction keeps the sick sprite. At 0.5, it switches to the happy texture.
        // Only at 1 does the particle show. A patient with its own happy sound plays that sound at
        // 1.
        Assert.Contains("[sound] sound_NoHappy", Reaction(0));
        Assert.Contains("[sound] sound_Happy1", Reaction(0.49f));
        Assert.Same(patient.textureObj[0], game.render_Patient.sprite);
        Assert.Contains("[sound] sound_Happy2", Reaction(0.5f));
        Assert.Same(patient.textureObj[1], game.render_Patient.sprite);
        Assert.False(game.happyParticle.activeSelf);
        Assert.Contains("[sound] sound_Happy3", Reaction(1));
        Assert.True(game.happyParticle.activeSelf);
        game.currentPatient = game.PatientDataList[0];
        Assert.Contains("[sound] patient01_happy", Reaction(1));
    }

    [Fact]
    public void PatientsSitOutThreeArrivalsAndGetTheirDiseases()
    {
        // Three seconds is before the first patient reaches the desk, since Open waits 10.
        // PatientCome is then called by hand every 0.6 seconds.
        Run("click Start", "wait 3");
        var arrivals = new List<(PatientData patient, DiseaseData disease)>();
        for (int i = 0; i < 20; i++)
        {
            arrivals.Add((game.currentPatient, game.currentDisease));
            game.PatientCome();
            Run("wait 0.6");
        }
        // Each arrival must differ from the three before it. For i = 5, j runs from 2 to 4.
        for (int i = 0; i < arrivals.Count; i++)
            for (int j = Math.Max(0, i - 3); j < i; j++)
                Assert.NotSame(arrivals[j].patient, arrivals[i].patient);
        // A patient with no defaultDesease gets a non-special disease. Any other patient gets one
        // of its listed disease ids.
        Assert.All(arrivals, a => Assert.True(a.patient.defaultDesease == null
            ? !a.disease.isSpecial : a.patient.defaultDesease.Contains(a.disease.diseaseId)));
    }

    [Fact]
    public void GatesRefuseOutOfTurn()
    {
        // CloseDoor before Start shows no result.
        game.CloseDoor();
        Run("wait 8");
        Assert.False(ui.resultPanel.activeSelf);

        Open();
        // While a cure is ready, both CloseDoor and GoToBack are refused, and the camera stays at
        // the front.
        cure.cureItemReady = true;
        game.CloseDoor();
        game.GoToBack();
        Run("wait 8");
        Assert.False(ui.resultPanel.activeSelf);
        Assert.Equal(0f, Camera.main.transform.position.x);

        cure.cureItemReady = false;
        // One second after GoToBack, the scene is in the back room, and CloseDoor is refused there
        // too.
        Run("click GoToBack", "wait 1");
        game.CloseDoor();
        Run("wait 8");
        Assert.False(ui.resultPanel.activeSelf);

        // One press beyond chooseMax leaves the list at chooseMax and prints the refusal text.
        Pick(cure.chooseMax + 1);
        Assert.Equal(cure.chooseMax, cure.chosenItemList.Count);
        Assert.Contains("不能装了", Output);
    }

    [Fact]
    public void PoolHandsOutAHandedBackObjectOnce()
    {
        var pool = GameObjectPool.instance;
        var a = pool.CreateObject("Item", cure.ItemPrefab, new Vector3(1, 2, 0), Quaternion.identity);
        // Handing the same object back twice stores it only once. The next create reuses it and
        // moves it, and the create after that builds a new object.
        pool.MyDestroy(a);
        pool.MyDestroy(a);
        var b = pool.CreateObject("Item", cure.ItemPrefab, new Vector3(3, 4, 0), Quaternion.identity);
        var c = pool.CreateObject("Item", cure.ItemPrefab, new Vector3(3, 4, 0), Quaternion.identity);
        Assert.Same(a, b);
        Assert.NotSame(a, c);
        Assert.True(b.activeSelf && c.activeSelf);
        Assert.Equal(3f, b.transform.position.x);
    }

    [Fact]
    public void SingletonFindsTheSceneObjectElseMakesOne()
    {
        // The manager is found under its scene name. The pool has no scene object, so one is made
        // and named after its type, and Quit makes the manager do the same.
        var found = DoctorGameManager.instance;
        Assert.Equal("GameManager", found.gameObject.name);
        Assert.Equal("Singleton of Common.GameObjectPool", GameObjectPool.instance.gameObject.name);
        Application.Quit();
        Assert.Equal("Singleton of DoctorGame.DoctorGameManager", DoctorGameManager.instance.gameObject.name);
    }
}
