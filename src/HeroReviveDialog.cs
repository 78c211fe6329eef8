/*
 * Shows an offer to revive a hero for hard currency, with the hero's 3D model playing its idle
 * clip. ShowDialog creates the dialog and runs Initialize, which fills in the price and class
 * name, subscribes the two buttons and builds the 3D view. Update then moves the clip forward by
 * hand, using real elapsed time. A revive press first checks the dungeon event resolver and then
 * StandardDialog.CanBuyDialog. If the purchase goes through, it sets the core save flag, records
 * the revive, passes the price and "hard" to the caller's callback and closes.
 */
using UnityEngine;
using System;


// Диалог на воскрешение героя
public class HeroReviveDialog : AbstractDialog
{
    public SpriteText revivePriceText;
    public GameObject softIcon;
    public GameObject hardIcon;
    public SpriteText heroClassText;
    public UIButton reviveButton;
    public UIButton closeButton;
    public SimpleSprite hero3DViewBounds;

    // какое количество очков умений получит герой после своего воскрешения
    private int _skillPoints;
    private Hero3DView _hero3DView;
    /// <summary>
    /// Caller-supplied callback; it is called with the price paid and the currency name "hard", and
    /// only after CanBuyDialog succeeds.
    /// </summary>
    private Action<int, string> _reviveAction;

    // Анимация, которая сейчас проигрывается
    private Animation _heroAnimation;
    // последний таймStamp
    private float _time;

    // Фабричный метод
    public static HeroReviveDialog ShowDialog(App app, Hero hero, Action<int, string> reviveAction)
    {
        // создать и вернуть диалог
        HeroReviveDialog dialog = ShowDialog(app, "HeroReviveDialog") as HeroReviveDialog;

        // заполнить
        dialog.Initialize(hero, reviveAction);

        // вернуть
        return dialog;
    }

    // вернуть префаб
    protected override string GetPrefabName()
    {
        return "HeroReviveDialog";
    }

    // заполнить содержимое
    private void Initialize(Hero hero, Action<int, string> reviveAction)
    {
        _reviveAction = reviveAction;

        // заполнить цену воскрешения
        int revPrice = _app.dungeonCtx.GetHeroReviveHardPriceForCurrentBattle();
        MonoUtils.MoneyIcon("hard", softIcon, hardIcon);
        revivePriceText.Text = revPrice.ToString();
        // The text is assigned first, so TotalWidth is measured for the new price. Half the width
        // is subtracted from 40 to centre the price around x = 40; for example, a text 30 units
        // wide gets x = 40 - 15 = 25.
        float off = 40f - revivePriceText.TotalWidth / 2f;

        Vector3 pos = revivePriceText.transform.localPosition;
        revivePriceText.transform.localPosition = new Vector3(off, pos.y, pos.z);

        // заполнить класс героя
        heroClassText.Text = Reference.Find<ClassHeroRef>(hero.refId).name;

        // подписаться на нажатие кнопок диалога
        reviveButton.GetComponent<ButtonProcessor>().OnButtonPressed += new Action(OnRevivePressed);
        closeButton.GetComponent<ButtonProcessor>().OnButtonPressed += new Action(OnClosePressed);

        // вычислить параметры отрисовки героя
        _hero3DView = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "Hero3DView").GetComponent<Hero3DView>();
        // The view goes under the bounds sprite, the same rectangle that is passed as screenRect
        // below.
        _hero3DView.transform.parent = hero3DViewBounds.transform;
        _hero3DView.SetContent(_app,
            new Hero3DView.Profile
            {
                screenRect = hero3DViewBounds,
                hero = hero,
                cameraIndex = 1,
                useFingerRotation = true,
                layerMask = LayerMask.NameToLayer("Hero3DView2"),
                cameraDepth = 90f,
                useBackground = false,
                useRenderTexture = true
            });

        // получить текущий таймStamp
        _time = Time.realtimeSinceStartup;

        // отобразить idle-анимацию героя
        _heroAnimation = _hero3DView.GetHeroObject().animation;
        // Every clip is stopped, then only idle1 is enabled at full weight from time 0. Update
        // advances its time by real elapsed seconds, so nothing else needs to play it.
        _heroAnimation.Stop();
            AnimationState state = _heroAnimation["idle1"];
            state.enabled = true;
            state.weight = 1.0f;
            state.time = 0f;
    }

    // Обработка клавиатуры
    void Update()
    {
        // Escape acts like the close button, except during the tutorial, where it is ignored.
        if (Input.GetKeyUp(KeyCode.Escape) && (!_app.coreCtx.isTutorial))
            OnClosePressed();


        // проигрыватель анимации героя
        float time = Time.realtimeSinceStartup;
        float deltaTime = time - _time;
        _time = time;

        // A zero or negative real-time delta is skipped. Only the first enabled state is advanced,
        // and its time is never clamped here.
        if (deltaTime > 0f)
            foreach (AnimationState state in _heroAnimation)
            {
                if (!state.enabled)
                    continue;

                state.time += deltaTime;
                break;
            }
    }

    // Обработчик событий: нажатие кнопки воскрешения
    private void OnRevivePressed()
    {
        // получить цену воскрешения
        int price = _app.dungeonCtx.GetHeroReviveHardPriceForCurrentBattle();

        DungeonEventsResolver er = _app.dungeonCtx.processes.Get<DungeonEventsResolver>();
        // If the dungeon events have already failed or a resurrection is already under way, the
        // dialog closes without charging anything.
        if (er.isFail || er.isRessurect)
        {
            CloseDialog();
            return;
        }

        // нажата кнопка воскрешения
        if (StandardDialog.CanBuyDialog(_app, true, price, "Revive Price"))
        {
            // The order is: mark core data for saving, record the revive in the dungeon context,
            // notify the caller with the price, then close.
            _app.saveFlags.Set(SaveManager.SaveType.Core);

            // добавить ивент, воскрешающий героя
            _app.dungeonCtx.RevivePerformed();
            LangUtils.InvokeEvent(_reviveAction, price, "hard");
            CloseDialog();
        }
    }

    // Обработчик событий: нажатие кнопки закрытия
    private void OnClosePressed()
    {
        CloseDialog();
    }

}
