/*
 * Builds and runs a horizontally scrolling store screen that shows one card per crystal product,
 * with its price, the player's crystal count and a back button, and starts a consumable purchase
 * when a card is tapped. Setup loads the language-specific materials, creates every sprite on one
 * layer and calls Redraw, which lays out the fixed parts and then calls UpdateIcons and
 * UpdateCurrencyCounter. Once Start runs, an end-of-frame coroutine calls DoUpdate every frame:
 * DoClick turns the mouse or touch state into dragging, taps and dialogue dismissal, and DoUpdate
 * then eases TouchX toward the nearest card. Most state is static and shared between the static
 * layout methods and the instance that handles input and purchase callbacks. TextLabel draws a
 * string as one sprite per character taken from a font map.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class StoreMenu : MonoBehaviour {

    /// <summary>
    /// Sprites and labels are static so the static layout and dialogue methods can reach them;
    /// Setup must run before Redraw, UpdateIcons or UpdateCurrencyCounter, which dereference them.
    /// </summary>
    public static Sprite BG;
    public static Sprite ButtonBack;
    public static Sprite TitleStore;
    public static Sprite TitleCritter;
    public static Sprite TitleEscape;
    public static Sprite Loading;
    public static Sprite LoadingBG;
    public static Sprite CrystalContainer;

    public static TextLabel CurrencyCounter;
    public static Sprite HelpText;

    /// <summary>
    /// Keyed by product id and filled in the same filtered order of ShopProducts that UpdateIcons
    /// and DoClick walk, so a card's index in that order is its page number.
    /// </summary>
    public static Dictionary<string, TextLabel> Prices;
    public static Dictionary<string, Sprite> Containers;
    public static Dictionary<string, Sprite> PriceContainers;

    public static StoreMenu Instance;
    /// <summary>
    /// Holds the one SKU being bought, so the purchase callback, which receives no SKU, knows which
    /// product completed.
    /// </summary>
    private string selectedSKU = string.Empty;

    /// <summary>
    /// Index of the card nearest the centre, recomputed every frame in DoUpdate as round(|TouchX| /
    /// slideOffset).
    /// </summary>
    public static float activePage = 0;
    /// <summary>
    /// Spacing between neighbouring cards as a fraction of screen width; at width 1000 the cards
    /// sit 450 pixels apart.
    /// </summary>
    public static float dMod = 0.45f;
    /// <summary>
    /// Horizontal scroll offset in pixels: card p is centred when TouchX is -p * slideOffset, so
    /// scrolling toward later cards makes it more negative.
    /// </summary>
    public static float TouchX = 0f;
    /// <summary>
    /// Direction of the last drag: 1 when the finger moved left (toward later cards), -1 when it
    /// moved right; DoUpdate uses it to choose which card to snap to.
    /// </summary>
    public static float TouchXAccel = 0f;
    /// <summary>
    /// Snap distance from the previous frame; when it is unchanged and no drag is active, DoUpdate
    /// skips relaying the cards.
    /// </summary>
    public static float lastDistance = 0f;
    public static bool Holding = false;
    /// <summary>
    /// Seconds the pointer has stayed down; dragging only starts once it passes 0.05.
    /// </summary>
    public static float HoldCounter = 0f;
    public static float LastHoldTime = 0f;

    /// <summary>
    /// Layer created by Setup; kept so ShowPurchaseDialogue can add its overlay to the same layer
    /// later.
    /// </summary>
    public static int mLoadingLayer;
    /// <summary>
    /// While true, dragging and card or back-button taps are ignored, and a release instead
    /// dismisses the dialogue unless CannotSkipDialogue is set.
    /// </summary>
    public static bool ShowingErrorPanel = false;
    /// <summary>
    /// While true, DoClick is not called at all, so no input is handled during a purchase.
    /// </summary>
    public static bool IsMakingPurchase = false;
    public static bool CannotSkipDialogue = false;

    public static float TimeStarted = 0f;
    /// <summary>
    /// Read once by BackHit to choose which menu to return to, then reset.
    /// </summary>
    public static bool ReturnToPauseMenu = false;
    public static bool ReturnToCustomizationMenu = false;

    protected bool a1 = false;
    protected bool a2 = false;
    protected bool a3 = false;
    protected bool showingHelp = false;

    protected float startTime = 0f;

    /// <summary>
    /// Pointer positions in top-down screen coordinates: where the press began, where it ended, and
    /// where it was on the previous frame.
    /// </summary>
    protected Vector2 mouseDown;
    protected Vector2 mouseUp;
    protected Vector2 mouseHold;

    protected bool mouseDownLastFrame = false;
    protected bool mouseDownThisFrame = false;

    /// <summary>
    /// Static because ShowPurchaseDialogue builds its overlay from this material long after Setup
    /// has returned.
    /// </summary>
    private static Material mTitleAtlas;
    /// <summary>
    /// Stays false until the first completed purchase, so only later purchases play the counter
    /// animation.
    /// </summary>
    public static bool AnimateCurrency = false;

    /// <summary>
    /// Clears all sprite layers, loads materials from the folder for CritterEscape.CurrentLanguage,
    /// creates one layer holding every store sprite and returns its id.
    /// </summary>
    public static int Setup() {
        SpriteCollection.RemoveLayers();

        Material mStoreBG = Resources.Load("GUI/Materials/Backgrounds/mStoreBG") as Material;
        
        // Path is GUI/Materials/<language>/mTitleAtlas_<language>; the same pattern loads the
        // about and store atlases below.
        mTitleAtlas = Resources.Load("GUI/Materials/" + CritterEscape.CurrentLanguage + "/" + string.Format("mTitleAtlas_{0}", CritterEscape.CurrentLanguage)) as Material;
        Material mAboutAtlas = Resources.Load("GUI/Materials/" + CritterEscape.CurrentLanguage + "/" + string.Format("mAboutAtlas_{0}", CritterEscape.CurrentLanguage)) as Material;
        Material mStoreAtlas = Resources.Load("GUI/Materials/" + CritterEscape.CurrentLanguage + "/" + string.Format("mStoreAtlas_{0}", CritterEscape.CurrentLanguage)) as Material;

        int layer = SpriteCollection.AddLayer();
        mLoadingLayer = layer;
        // Resets dialogue and purchase flags so a store reopened mid-dialogue starts with input
        // enabled.
        ShowingErrorPanel = false;
        IsMakingPurchase = false;

        BG = new Sprite(mStoreBG);
        SpriteCollection.PushBack(layer, BG);
        BG.TexturePosition = new Rect(0, 0, 1024, 1024);

        TitleStore = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, TitleStore);
        TitleStore.TexturePosition = new Rect(GUIAtlas.TitleAtlas_TEXT_Store);
        
        TitleCritter = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, TitleCritter);
        TitleCritter.TexturePosition = new Rect(GUIAtlas.TitleAtlas_TEXT_CritterTitle);

        TitleEscape = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, TitleEscape);        
        TitleEscape.TexturePosition = new Rect(GUIAtlas.TitleAtlas_TEXT_EscapeTitle);

        CrystalContainer = new Sprite(mAboutAtlas);
        SpriteCollection.PushBack(layer, CrystalContainer);
        CrystalContainer.TexturePosition = GUIAtlas.AboutAtlas_GRAPHIC_CrystalBGPanel;

        // The label's glyph sprites go onto the same layer; the "P" prefix is drawn only if the
        // font map has that character, otherwise SetText logs and skips it.
        CurrencyCounter = new TextLabel(layer, StoreMenu.mTitleAtlas, GUIAtlas.TitleAtlas_NUMBERS_Teal);

        CurrencyCounter.SetText("P" + CritterEscape.PlayerCrystals.ToString());

        Containers = new Dictionary<string, Sprite>();
        PriceContainers = new Dictionary<string, Sprite>();
        Prices = new Dictionary<string, TextLabel>();

        // Only products whose id contains "crystals" become cards; Dictionary.Add throws if two
        // such products share an id.
        foreach(IAPProduct product in CritterEscape.ShopProducts.Where(product => product.productId.Contains("crystals"))) {
            Sprite container = new Sprite(mStoreAtlas);
            SpriteCollection.PushBack(layer, container);
            // An id GetRectForSKU does not know yields an empty Rect, so that card has zero size
            // and a tap can never land inside it.
            container.TexturePosition = GetRectForSKU(product.productId);
            Containers.Add(product.productId, container);

            Sprite priceContainer = new Sprite(mAboutAtlas);
            SpriteCollection.PushBack(layer, priceContainer);
            priceContainer.TexturePosition = new Rect(GUIAtlas.AboutAtlas_GRAPHIC_CrystalBGPanel);
            // Each price sits on a copy of the crystal panel graphic enlarged by 1.3.
            priceContainer.Scale = 1.3f;
            PriceContainers.Add(product.productId, priceContainer);

            TextLabel priceTag = new TextLabel(layer, mTitleAtlas, GUIAtlas.TitleAtlas_NUMBERS_BlueGradient);
            priceTag.Kerning = -2f;
            priceTag.SetText(product.price);
            Prices.Add(product.productId, priceTag);
        }
            
        ButtonBack = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, ButtonBack);
        ButtonBack.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_BackButton);
        
        HelpText = new Sprite(mTitleAtlas);
        SpriteCollection.PushBack(layer, HelpText);
        HelpText.TexturePosition = new Rect(GUIAtlas.TitleAtlas_TEXT_TheseCrystalsFromPauseMenu);

        // Uses game time, unlike the input code, which uses realtimeSinceStartup.
        TimeStarted = Time.time;

        // A TouchX of exactly 0, including one left there by ResetPositions or by snapping to the
        // first card, is treated as unset and starts one card in; at width 1000 that is -450,
        // centring the second card.
        if(TouchX == 0) {
            TouchX = (-Screen.width * dMod);
        }

        activePage = Mathf.Round(Mathf.Abs(TouchX) / Screen.width);
        Holding = false;

        Redraw(Screen.width, Screen.height);
        return layer;
    }

    /// <summary>
    /// Places the fixed sprites for the given screen size, scaling every texture size by
    /// GUIAtlas.AspectMod, then relays the cards and currency counter.
    /// </summary>
    public static void Redraw(int screenWidth, int screenHeight) {
        float sw = screenWidth;
        float sh = screenHeight;
        float x = sw * 0.5f;

        float xMod = GUIAtlas.AspectMod.x;
        float yMod = GUIAtlas.AspectMod.y;

        BG.ScreenPosition = new Rect(0, 0, screenWidth, screenHeight);

        // Centred horizontally with its bottom edge 20 scaled units above the bottom of the
        // screen; the currency counter is placed inside it.
        CrystalContainer.ScreenPosition = new Rect(x - CrystalContainer.TexturePosition.width * 0.5f * xMod,
                                                   sh - (CrystalContainer.TexturePosition.height + 20) * yMod,
                                                   CrystalContainer.TexturePosition.width * xMod,
                                                   CrystalContainer.TexturePosition.height * yMod);

        // The two title halves are split around the centre: TitleCritter ends 20 scaled units left
        // of it and TitleEscape starts 20 right of it, leaving a 40-unit gap.
        TitleCritter.ScreenPosition = new Rect(x - (TitleCritter.TexturePosition.width + 20) * xMod,
                                               25 * yMod,
                                               TitleCritter.TexturePosition.width * xMod,
                                               TitleCritter.TexturePosition.height * yMod);

        TitleEscape.ScreenPosition = new Rect(x + (20) * xMod,
                                              25 * yMod,
                                              TitleEscape.TexturePosition.width * xMod,
                                              TitleEscape.TexturePosition.height * yMod);

        TitleStore.ScreenPosition = new Rect(x + (280) * xMod,
                                             10 * yMod,
                                             TitleStore.TexturePosition.width * xMod,
                                             TitleStore.TexturePosition.height * yMod);

        // Centres the back button on a point 65 scaled units in from the left and up from the
        // bottom edge.
        ButtonBack.ScreenPosition = new Rect((65 - ButtonBack.TexturePosition.width*0.5f) * xMod, sh - (65 + ButtonBack.TexturePosition.height * 0.5f) * yMod,
                                              ButtonBack.TexturePosition.width * xMod, ButtonBack.TexturePosition.height * yMod);
        HelpText.ScreenPosition = new Rect(x - HelpText.TexturePosition.width*0.5f * xMod,
                                            150 * yMod,
                                            HelpText.TexturePosition.width * xMod,
                                            HelpText.TexturePosition.height * yMod);

        UpdateIcons();
        UpdateCurrencyCounter();
    }

    /// <summary>
    /// Positions and fades every card, price panel and price tag from the current TouchX; called
    /// whenever the scroll moves.
    /// </summary>
    public static void UpdateIcons() {
        float screenWidth = Screen.width;
        float slideOffset = screenWidth * dMod;
        float screenHeight = Screen.height;

        float x = screenWidth * 0.5f;
        float y = screenHeight * 0.5f;

        float xMod = GUIAtlas.AspectMod.x;
        float yMod = GUIAtlas.AspectMod.y;

        int page = 0;

        foreach(IAPProduct product in CritterEscape.ShopProducts.Where(product => product.productId.Contains("crystals"))) {
            // Card p is shifted by p slide widths, so with TouchX = -450 and slideOffset 450 the
            // second card (p = 1) has offset 0 and is centred.
            float currentOffset = TouchX + ((slideOffset) * page);

            TextLabel priceTag = Prices[product.productId];
            Sprite container = Containers[product.productId];
            Sprite priceContainer = PriceContainers[product.productId];
            // Price tag width and height are in texture units, hence the AspectMod factors; its
            // vertical centre lands 200 scaled units below the screen centre.
            priceTag.SetPosition(new Rect(currentOffset + x - priceTag.TotalWidth*0.5f * xMod, y - (priceTag.TotalHeight*0.5f - 200) * yMod, 0, 0));

            container.ScreenPosition = new Rect(currentOffset + x - Containers[product.productId].TexturePosition.width * xMod * 0.5f,
                                                            y - (Containers[product.productId].TexturePosition.height - 75) * yMod * 0.5f,
                                                            Containers[product.productId].TexturePosition.width * xMod,
                                                            Containers[product.productId].TexturePosition.height * yMod);

            // The -400 halved moves the panel down by 200 scaled units, centring it on the same
            // line as the price tag.
            priceContainer.ScreenPosition = new Rect(currentOffset + x - PriceContainers[product.productId].TexturePosition.width * xMod * 0.5f,
                                                     y - (PriceContainers[product.productId].TexturePosition.height - 400) * yMod * 0.5f,
                                                     PriceContainers[product.productId].TexturePosition.width * xMod, 
                                                     PriceContainers[product.productId].TexturePosition.height * yMod);

            // Cards fade with distance from centre: at width 1000 a neighbour 450 pixels away gets
            // alpha 1 - 0.45*1.5 = 0.325, while its price tag gets 1 - 0.45*3 = -0.35, so prices
            // show only close to the centre.
            float alpha = 1f - (Mathf.Abs(currentOffset / Screen.width)) * 1.5f;
            float alpha2 = 1f - (Mathf.Abs(currentOffset / Screen.width)) * 3f;
            priceTag.SetAlpha(alpha2);
            container.Alpha = alpha;
            priceContainer.Alpha = alpha;       

            page++;
        }
    }

    /// <summary>
    /// Rebuilds the counter glyphs from CritterEscape.PlayerCrystals and centres them horizontally,
    /// 27 scaled units above the bottom edge plus the text height.
    /// </summary>
    public static void UpdateCurrencyCounter() {
        CurrencyCounter.SetText("P" + CritterEscape.PlayerCrystals.ToString());
        CurrencyCounter.SetPosition(new Rect(Screen.width * 0.5f - CurrencyCounter.TotalWidth * 0.5f * GUIAtlas.AspectMod.x,
                                             Screen.height - (CurrencyCounter.TotalHeight + 27) * GUIAtlas.AspectMod.y,
                                             0, 0));
    }

    /// <summary>
    /// Drops the overlay reference, clears all layers and destroys the component, which stops its
    /// update coroutine and, through OnDestroy, unsubscribes the alert handler.
    /// </summary>
    public static void Close() {
        LoadingBG = null;
        SpriteCollection.RemoveLayers();

        if(Instance != null) {
            Destroy(Instance);
        }

        Debug.Log("StoreMenu was closed");
    }

    /// <summary>
    /// Sets TouchX to 0, which the next Setup treats as unset and replaces with the one-card-in
    /// start position.
    /// </summary>
    public static void ResetPositions() {
        activePage = 0.0f;
        TouchX = 0;
    }

    /// <summary>
    /// Registers the instance for Close, starts the end-of-frame input loop and subscribes to
    /// Android alert button clicks, which OnDestroy removes.
    /// </summary>
    void Start() {
        Instance = this;
        startTime = 0f;
        StartCoroutine(CoroutineUpdate());

        lastTime = Time.realtimeSinceStartup;

        EtceteraAndroidManager.alertButtonClickedEvent += AlertButtonClicked;
    }

    void OnDestroy() {
        Debug.Log("StoreMenu Instance was destroyed");
        EtceteraAndroidManager.alertButtonClickedEvent -= AlertButtonClicked;
    }

    /// <summary>
    /// Grows the counter to twice its size while fading it out over 0.5 s, waits 0.6 s of real time
    /// (not slowed by Time.timeScale), then snaps it back to full size and opacity.
    /// </summary>
    private IEnumerator AnimateCurrencyCounter() {
        // StartCoroutine runs this line at once, before OnPurchaseCompleted sets the flag back to
        // true.
        AnimateCurrency = false;

        CurrencyCounter.AnimateScale(2f, 0.5f, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT);
        CurrencyCounter.AnimateAlpha(0f, 0.5f, SelrolinGUIInterpolation.InterpolationTypes.EASEOUT);

        float startTime = Time.realtimeSinceStartup;
        float diff = Time.realtimeSinceStartup - startTime;

        while(diff < 0.6f) {
             diff = Time.realtimeSinceStartup - startTime;
             yield return null;
        }

        CurrencyCounter.SetScale(1f);
        CurrencyCounter.SetAlpha(1f);
    }

    protected float lastTime;

    /// <summary>
    /// Runs input and intro timing after every rendered frame until the component is destroyed.
    /// </summary>
    private IEnumerator CoroutineUpdate() {
        while(true) {
            yield return new WaitForEndOfFrame();
            DoUpdate();
            HandleIntroAnimations();
        }
    }

    private void DoUpdate() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            return;
        }

        if(Input.GetKeyDown(KeyCode.Menu)) {
            return;
        }

        // Sampled once per frame; DoClick compares it with the previous frame's value to find
        // press, hold and release.
        mouseDownThisFrame = Input.GetKey(KeyCode.Mouse0);

        if(!IsMakingPurchase) {
            DoClick();
        }

        mouseDownLastFrame = mouseDownThisFrame;

        // Snapping below works modulo one card width; C# % keeps the sign of the dividend, so an
        // overscroll past the first card (positive TouchX) gives a negative distance that pulls
        // TouchX back to 0.
        float slideOffset = Screen.width * dMod;

        // Distance past the nearest card on the earlier side; with slideOffset 450 and TouchX -600
        // it is 150.
        float newTouchX = (-TouchX) % slideOffset;

        // After a leftward drag that has gone more than 20% past a card, and if not already at the
        // last card, the target becomes the next card: 150 > 90 gives -(450-150) = -300, moving
        // TouchX toward -900.
        if(newTouchX > slideOffset * 0.2f && TouchXAccel > 0) {
            if(TouchX > (CritterEscape.ShopProducts.Where(product => product.productId.Contains("crystals")).Count()-1) * -slideOffset) {
                newTouchX = (slideOffset - newTouchX) * -1;
            }
        }

        // After a rightward drag, the next card is chosen only when more than 80% of the way to
        // it; otherwise the positive distance pulls back to the earlier card.
        if(newTouchX > slideOffset * 0.8f && TouchXAccel < 0) {
            newTouchX = (slideOffset - newTouchX) * -1;
        }

        activePage = Mathf.Round(Mathf.Abs(TouchX) / slideOffset);

        if(!Holding) {
            // Each frame moves 5 * elapsed seconds of the remaining distance, an exponential ease;
            // at 60 frames per second that is about 8% per frame.
            TouchX += newTouchX * (Time.realtimeSinceStartup - lastTime) * 5;

            // Within one pixel the offset is rounded to an exact multiple of slideOffset so the
            // easing ends.
            if(Mathf.Abs(newTouchX) < 1f) {
                TouchX = Mathf.Round(TouchX / slideOffset) * slideOffset;
            }
        }

        if(Holding || newTouchX != lastDistance) {
            UpdateIcons();
        }
        
        lastTime = Time.realtimeSinceStartup;
        lastDistance = newTouchX;
    }

    /// <summary>
    /// Turns the pointer state into dragging, back-button and card taps, or dialogue dismissal; y
    /// is flipped because Input.mousePosition counts from the bottom while sprite rects count from
    /// the top.
    /// </summary>
    public void DoClick() {
        float mouseX = Input.mousePosition.x;
        float mouseY = Screen.height - Input.mousePosition.y;

        if(mouseDownLastFrame && mouseDownThisFrame) {
            if(!ShowingErrorPanel) {
                // The pointer must be held for over 0.05 s before it drags, so short taps do not
                // scroll the cards.
                if(HoldCounter > 0.05f) {
                    float screenWidth = Screen.width * dMod;

                    // mouseHold is last frame's position, so diff is this frame's movement;
                    // positive means the finger moved left and TouchX drops toward later cards.
                    float diff = mouseHold.x - mouseX;
                    TouchX -= diff;

                    // Overscroll is capped at 48% of a card width past either end; with 4 cards
                    // and slideOffset 450 TouchX stays between 216 and -3.48*450 = -1566.
                    if(TouchX > screenWidth * 0.48f) {
                        TouchX = (screenWidth * 0.48f);
                    }

                    int count = CritterEscape.ShopProducts.Where(product => product.productId.Contains("crystals")).Count();

                    if(TouchX < (count - 0.52f) * -screenWidth) {
                        TouchX = (count - 0.52f) * -screenWidth;
                    }

                        
                    if(diff > 0) {
                        TouchXAccel = 1;
                    }

                    if(diff < 0) {
                        TouchXAccel = -1;
                    }
                    Holding = true;
                }

                HoldCounter += (Time.realtimeSinceStartup - LastHoldTime);
                LastHoldTime = Time.realtimeSinceStartup;
            }
        }else {
            // Any frame without the pointer held on both frames ends the drag, letting DoUpdate
            // resume snapping.
            HoldCounter = 0;
            Holding = false;
        }

        // On a press, mouseDown records the start point that a tap's release is checked against.
        if(!mouseDownLastFrame && mouseDownThisFrame) {
            LastHoldTime = Time.realtimeSinceStartup;
            mouseHold = new Vector2(mouseX, mouseY);
            mouseDown = new Vector2(mouseX, mouseY);
        }

        if(mouseDownLastFrame && !mouseDownThisFrame) {
            LastHoldTime = Time.realtimeSinceStartup;
            mouseUp = new Vector2(mouseX, mouseY);
            
            if(HoldCounter < 1.0f) {
                if(!ShowingErrorPanel) {
                    if (Input.touchCount == 5)
                    {
                    }
                    else
                    {

                        // A tap counts only when both press and release fall inside the same rect,
                        // so sliding off a button cancels it.
                        if (ButtonBack.ScreenPosition.Contains(mouseDown))
                        {
                            if (ButtonBack.ScreenPosition.Contains(mouseUp))
                            {
                                StartCoroutine("BackHit");
                                return;
                            }
                        }

                        // Only the card on the active page can be bought, even if another card
                        // overlaps the tap.
                        int pageNum = (int)Mathf.Round(activePage);

                        foreach (IAPProduct product in CritterEscape.ShopProducts.Where(product => product.productId.Contains("crystals")))
                        {
                            if (Containers.Keys.ToList()[pageNum] != product.productId)
                            {
                                continue;
                            }

                            if (Containers[product.productId].ScreenPosition.Contains(mouseDown))
                            {
                                if (Containers[product.productId].ScreenPosition.Contains(mouseUp))
                                {
                                    // Set before the purchase starts so further taps are ignored
                                    // until a dialogue or alert clears it.
                                    ShowingErrorPanel = true;
                                    StartCoroutine(PurchaseItem(product.productId));
                                }
                            }
                        }
                       
                    }
                }
                else {
                    // A release while a dialogue shows dismisses it and hides the overlay unless
                    // it was marked unskippable.
                    if(!CannotSkipDialogue) {
                        ShowingErrorPanel = false;

                        if(LoadingBG != null) {
                            LoadingBG.Alpha = 0;
                        }
                    }
                }
            }
        }

        // Recorded every frame so the next frame's drag delta is measured from here.
        mouseHold = new Vector2(mouseX, mouseY);

    }

    /// <summary>
    /// Plays the button thump and click, waits 0.4 s of real time so they are seen, then opens the
    /// menu the store was entered from.
    /// </summary>
    private IEnumerator BackHit() {
        SelrolinGUIInterpolation.InterpolateGUI(ButtonBack, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1f,0f,0f), new Vector3(1f,0f,0f), 2f);
        CritterEscape.PlaySound(CritterEscape.sClick, Vector3.zero);
        float startTime = Time.realtimeSinceStartup;

        while(Time.realtimeSinceStartup - startTime < 0.4f) {
                yield return null;
        }

        if(ReturnToPauseMenu) {
            ReturnToPauseMenu = false;
            CritterEscape.DisplayMenu("PauseMenu");
        }else {
            if(ReturnToCustomizationMenu) {
                ReturnToCustomizationMenu = false;
                CritterEscape.DisplayMenu("CustomizationMenu");
            }else {
                CritterEscape.DisplayMenu("StartMenu");
            }
        }
    }

    /// <summary>
    /// startTime 0 means not yet started; the first call records the real time and a1 becomes true
    /// 0.1 s later.
    /// </summary>
    public void HandleIntroAnimations() {
        if(startTime == 0) {
            startTime = Time.realtimeSinceStartup;
        }

        float diff = Time.realtimeSinceStartup - startTime;

        if(diff > 0.1f && !a1) {
            a1 = true;
        }
    }

    /// <summary>
    /// Animates the tapped card and plays the purchase sound, waits a frame, then, if billing is
    /// supported, shows the unskippable Processing overlay, blocks input through IsMakingPurchase
    /// and asks IAP to buy the consumable.
    /// </summary>
    private IEnumerator PurchaseItem(string sku) {
        SelrolinGUIInterpolation.InterpolateGUI(Containers[sku], SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.SHORTTHUMP, new Vector3(1f,0f,0f), new Vector3(1f,0f,0f), 2f);
        CritterEscape.PlaySound(CritterEscape.sPurchase, Vector3.zero);
        this.selectedSKU = sku;
        yield return null;

        if(CritterEscape.AndroidBillingIsSupported) {
            ShowPurchaseDialogue("Processing", string.Empty, true);
            IsMakingPurchase = true;
            yield return null;
            IAP.purchaseConsumableProduct(sku, ProductPurchaseCompletionHandler);
        }else {
            // Without billing only an alert appears; ShowingErrorPanel, set by the tap, stays true
            // until that alert's button or a later tap clears it.
            CritterEscape.ShowAlert("Notice", "In-App Billing is not currently enabled on this device.", "Okay");
        }
    }

    /// <summary>
    /// Completion also requires the stored SKU to still be among ShopProducts; anything else,
    /// including an error, goes to the failure path.
    /// </summary>
    private void ProductPurchaseCompletionHandler(bool success, string error) {
        if(success && CritterEscape.ShopProducts.Any(i => i.productId == selectedSKU)) {
            OnPurchaseCompleted(selectedSKU);
        } else {
            OnPurchaseFailed(selectedSKU);
        }
    }

    /// <summary>
    /// Each outcome handler shows its alert, hides the overlay and clears both flags, which
    /// re-enables input and lets the dialogue be dismissed.
    /// </summary>
    private void OnPurchaseCancelled(string sku) {
        ShowPurchaseDialogue("Transaction Cancelled", "Did not purchase item.");
        LoadingBG.Alpha = 0f;
        IsMakingPurchase = false;
        CannotSkipDialogue = false;
    }

    private void OnPurchaseFailed(string sku) {
        ShowPurchaseDialogue("Transaction Failed", "Please try again later.");
        LoadingBG.Alpha = 0f;
        IsMakingPurchase = false;
        CannotSkipDialogue = false;
    }

    private void OnPurchaseCompleted(string sku) {
        // Unknown SKUs return without touching the overlay or flags.
        IAPProduct product = CritterEscape.ShopProducts.LastOrDefault( i => i.productId == sku );

        if (product == null) return;

        Debug.Log("Purchase Complete: " + sku);

        try {
            // Drops the first character of the price string and parses the rest as the amount
            // reported to the analytics calls; any parse or reporting error is caught and logged
            // so crediting still happens.
            double amount = Convert.ToDouble(product.price.Remove(0,1));
            ApmetrixCustom.inApPurchase(1, sku, "Google - Android", (float)amount, "0", "0");
            Fiksu.UploadPurchase(Fiksu.FiksuPurchaseEvent.EVENT1, amount, "USD");
        }catch {
            Debug.LogError("Failed to convert purchase price to analytic format.");
        }

        ShowPurchaseDialogue("Congratulations", string.Format("You have purchased {0}!", product.title));

        LoadingBG.Alpha = 0f;
        IsMakingPurchase = false;
        CannotSkipDialogue = false;
        // Credits the crystals for this SKU; GetAmountForSKU gives 0 for an unlisted id.
        CritterEscape.PlayerCrystalsPurchased += GetAmountForSKU(sku);
        UpdateCurrencyCounter();
        UpdateIcons();

        if(AnimateCurrency) {
            StartCoroutine("AnimateCurrencyCounter");
        }

        AnimateCurrency = true;
    }

    /// <summary>
    /// Handles a click on an Android alert button: a "Reset" button also calls
    /// CritterEscape.ResetPurchases, and any button dismisses a skippable dialogue and its overlay.
    /// </summary>
    private void AlertButtonClicked(string text) {
        Debug.Log("Alert Clicked:" + text);

        if(text == "Reset") {
            CritterEscape.ResetPurchases();
        }

        if(!CannotSkipDialogue) {
            ShowingErrorPanel = false;

            if(LoadingBG != null) {
                LoadingBG.Alpha = 0;
            }
        }
    }

    private void AlertButtonCanceled() {
        if(!CannotSkipDialogue) {
            ShowingErrorPanel = false;

            if(LoadingBG != null) {
                LoadingBG.Alpha = 0;
            }
        }
    }

    public static void ShowPurchaseDialogue(string title, string msg) {
        ShowPurchaseDialogue(title, msg, false);
    }

    /// <summary>
    /// Shows an alert with an Okay button except for the "Processing" title, which gets only the
    /// overlay, then replaces any previous overlay with a new full-screen dark sprite at 0.85 alpha
    /// on mLoadingLayer.
    /// </summary>
    public static void ShowPurchaseDialogue(string title, string msg, bool notSkippable) {
        if(title != "Processing") {
            CritterEscape.ShowAlert(title, msg, "Okay");
        }

        ShowingErrorPanel = true;
        // When true, neither a tap nor an alert click can dismiss the dialogue; only the purchase
        // result handlers clear it.
        CannotSkipDialogue = notSkippable;

        if(LoadingBG != null) {
            SpriteCollection.Remove(mLoadingLayer, LoadingBG);
        }

        LoadingBG = null;

        if(LoadingBG == null) {
            LoadingBG = new Sprite(mTitleAtlas);
            SpriteCollection.PushBack(mLoadingLayer, LoadingBG);
        }

        LoadingBG.TexturePosition = new Rect(GUIAtlas.TitleAtlas_GRAPHIC_BlackSpace);
        LoadingBG.ScreenPosition = new Rect(0, 0, Screen.width, Screen.height);
        LoadingBG.Alpha = 0.85f;
    }

    /// <summary>
    /// Maps each known crystal SKU to its card graphic in the store atlas; anything else gets a
    /// zero-sized Rect.
    /// </summary>
    public static Rect GetRectForSKU(string sku) {
        if (sku == "torlanex.critterescape.200crystals") {
            return new Rect(GUIAtlas.StoreAtlas_GRAPHIC_StoreButton200);
        } else if (sku == "torlanex.critterescape.500crystals") {
            return new Rect(GUIAtlas.StoreAtlas_GRAPHIC_StoreButton500);
        } else if (sku == "torlanex.critterescape.2000crystals") {
            return new Rect(GUIAtlas.StoreAtlas_GRAPHIC_StoreButton2000);
        } else if (sku == "torlanex.critterescape.5000crystals") {
            return new Rect(GUIAtlas.StoreAtlas_GRAPHIC_StoreButton5000);
        }

        return new Rect();
    }

    /// <summary>
    /// Crystals granted per SKU: the four crystal packs give their listed amounts, the test SKU
    /// gives 1, and any other id gives 0.
    /// </summary>
    public static int GetAmountForSKU(string sku) {
        switch(sku) {
            case "torlanex.critterescape.200crystals": return 200;
            case "torlanex.critterescape.500crystals": return 500;
            case "torlanex.critterescape.2000crystals": return 2000;
            case "torlanex.critterescape.5000crystals": return 5000;
            case "android.test.purchased": return 1;
            default: return 0;
        }
    }
}

/// <summary>
/// Draws a string as one sprite per character, each cut from FontMaterial using the rect FontMap
/// gives for that character, laid out left to right on one layer, with cached alpha and scale
/// applied to glyphs created later.
/// </summary>
public class TextLabel {
    public int Layer;
    public Rect ScreenPosition;
    /// <summary>
    /// Extra texture units between glyphs; negative values pull characters closer, as the store's
    /// price tags use -2.
    /// </summary>
    public float Kerning = 1f;
    public Material FontMaterial;
    public List<Sprite> Characters;
    public Dictionary<char, Rect> FontMap;

    /// <summary>
    /// Layout size in unscaled texture units; TotalWidth includes the spacing after the last glyph,
    /// and TotalHeight only ever grows, holding the tallest glyph since construction.
    /// </summary>
    public float TotalWidth = 0;
    public float TotalHeight = 0f;

    private float cAlpha = 1f;
    private float cScale = 1f;

    /// <summary>
    /// Starts empty; SetText must be called before the label shows anything.
    /// </summary>
    public TextLabel(int layer, Material mat, Dictionary<char, Rect> map) {
        this.Layer = layer;
        ScreenPosition = new Rect();
        Characters = new List<Sprite>();
        FontMaterial = mat;
        FontMap = map;
        TotalWidth = 0f;
        TotalHeight = 0f;
    }

    public TextLabel(Rect initialPosition, string text, int layer, Material mat, Dictionary<char, Rect> map) {
        this.Layer = layer;
        ScreenPosition = new Rect(initialPosition);
        Characters = new List<Sprite>();
        FontMaterial = mat;
        FontMap = map;
        SetText(text);
    }

    public void SetText(string text) {
        SetText(text, false);
    }

    /// <summary>
    /// Removes the old glyphs and creates new ones from the current ScreenPosition; three glyphs 30
    /// wide with Kerning -2 start at offsets 0, 28 and 56 and give TotalWidth 84.
    /// </summary>
    public void SetText(string text, bool animate) {
        Clear();

        float offset = 0f;

        for(int i=0;i<text.Length;i++) {
            if(FontMap.ContainsKey(text[i])) {
                Sprite sprite = new Sprite(FontMaterial);
                SpriteCollection.PushBack(Layer, sprite);
                sprite.TexturePosition = new Rect(FontMap[text[i]]);
                sprite.ScreenPosition = new Rect(ScreenPosition.x + offset * GUIAtlas.AspectMod.x,
                                                 ScreenPosition.y,
                                                 sprite.TexturePosition.width * GUIAtlas.AspectMod.x,
                                                 sprite.TexturePosition.height * GUIAtlas.AspectMod.y);

                offset += (Kerning + sprite.TexturePosition.width);

                Characters.Add(sprite);

                // New glyphs take the last alpha and scale set or animated, so rebuilt text keeps
                // the label's current look.
                sprite.Alpha = cAlpha;
                sprite.Scale = cScale;

                if(sprite.TexturePosition.height > TotalHeight) {
                    TotalHeight = sprite.TexturePosition.height;
                }

                // Each glyph grows elastically from 0 over (i+2)*0.1 s, so index 0 takes 0.2 s and
                // index 3 takes 0.5 s, staggering the characters; i counts skipped characters too.
                if(animate) {
                    SelrolinGUIInterpolation.InterpolateGUI(sprite, SelrolinGUIInterpolation.ModTypes.SCALE, SelrolinGUIInterpolation.InterpolationTypes.ELASTIC, new Vector3(0f,0f,0f), new Vector3(1f,0f,0f), (i+2) * 0.1f);
                }
            }else {
                Debug.Log("Key: _" + text[i] + "_ does not exist.");
            }
        }

        TotalWidth = offset;
    }

    /// <summary>
    /// Only x and y of the given rect are used; every glyph is laid out again from there with the
    /// same spacing as SetText.
    /// </summary>
    public void SetPosition(Rect screenPosition) {
        float xMod = GUIAtlas.AspectMod.x;
        float yMod = GUIAtlas.AspectMod.y;

        ScreenPosition = new Rect(screenPosition);
        float offset = 0f;

        foreach(Sprite sprite in Characters) {
            sprite.ScreenPosition = new Rect(ScreenPosition.x + offset * xMod,
                                     ScreenPosition.y,
                                     sprite.TexturePosition.width * xMod,
                                     sprite.TexturePosition.height * yMod);

            offset += (Kerning + sprite.TexturePosition.width);

            if(sprite.TexturePosition.height > TotalHeight) {
                TotalHeight = sprite.TexturePosition.height;
            }
        }

        TotalWidth = offset;
    }

    public void SetAlpha(float val) {
        cAlpha = val;

        foreach(Sprite sprite in Characters) {
            sprite.Alpha = val;
        }
    }

    /// <summary>
    /// Stores the scale for future glyphs, applies it to existing ones and lays them out again.
    /// </summary>
    public void SetScale(float val) {
        cScale = val;

        foreach(Sprite sprite in Characters) {
            sprite.Scale = val;
        }

        SetPosition(ScreenPosition);
    }

    /// <summary>
    /// Each glyph fades from the cached alpha to the target; the cache updates at once so later
    /// calls and SetText use the target.
    /// </summary>
    public void AnimateAlpha(float TargetAlpha, float Duration, SelrolinGUIInterpolation.InterpolationTypes InterpolationType) {
        foreach(Sprite sprite in Characters) {
            SelrolinGUIInterpolation.InterpolateGUI(sprite, SelrolinGUIInterpolation.ModTypes.ALPHA, InterpolationType, new Vector3(cAlpha,0f,0f), new Vector3(TargetAlpha,0f,0f), Duration);
        }

        cAlpha = TargetAlpha;
    }

    /// <summary>
    /// Moves the stored position straight to its end value and asks each glyph to move by
    /// MoveVector, passing zero as the start.
    /// </summary>
    public void AnimatePosition(Vector3 MoveVector, float Duration, SelrolinGUIInterpolation.InterpolationTypes InterpolationType) {
        ScreenPosition = new Rect(ScreenPosition.x + MoveVector.x, ScreenPosition.y + MoveVector.y, 0, 0);

        foreach(Sprite sprite in Characters) {
            SelrolinGUIInterpolation.InterpolateGUI(sprite, SelrolinGUIInterpolation.ModTypes.POSITION, InterpolationType, new Vector3(0f,0f,0f), MoveVector, Duration);
        }
    }

    public void AnimateScale(float TargetScale, float Duration, SelrolinGUIInterpolation.InterpolationTypes InterpolationType) {
        foreach(Sprite sprite in Characters) {
            SelrolinGUIInterpolation.InterpolateGUI(sprite, SelrolinGUIInterpolation.ModTypes.SCALE, InterpolationType, new Vector3(cScale,0f,0f), new Vector3(TargetScale,0f,0f), Duration);
        }

        cScale = TargetScale;
    }

    /// <summary>
    /// Removes every glyph from its layer and empties the list; TotalWidth and TotalHeight are left
    /// unchanged.
    /// </summary>
    public void Clear() {
        for(int i = 0; i < Characters.Count; i++) {
            SpriteCollection.Remove(Layer, Characters[i]);
            Characters[i] = null;
        }

        Characters.Clear();
    }
}
