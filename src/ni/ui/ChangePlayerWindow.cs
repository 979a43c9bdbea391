/*
 * Lists player profiles in a slider with the current player first. The user highlights one row and
 * applies that choice with the select button. The delete and create buttons open their own
 * windows. When only one profile exists, or the profile limit is reached, an info message appears
 * instead. The list is rebuilt after those windows close, when a PlayerChangedEvent arrives and
 * when the window returns to the top. Rows map to player indices through the two conversion
 * methods, which move the current player to row 0. Child names and resource paths come from
 * setConstants, which subclasses can override.
 */
using ni.core;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace ni.ui
{
    public class ChangePlayerWindow : UIWindowBase
    {
        /// <summary>
        /// Set to the current player's id on every rebuild.
        /// </summary>
        protected int myLoggedPlayerIndex;
        /// <summary>
        /// A negative value means no selection, and then the select and delete buttons do nothing;
        /// setup replaces it with the current player's id.
        /// </summary>
        protected int mySelectedPlayerIndex = -1;
        protected NISlideAreaNew mySlider;
        protected string mySlideAreaName;
        protected string mySelectPlayerButtonName;
        protected string myDeletePlayerButtonName;
        protected string myCreatePlayerButtonName;
        protected Str myDeletePlayerWindowPath;
        protected Str myCreatePlayerWindowPath1;
        protected Str myInfoWindowPath;
        protected Str myProfileActiveButtonName;
        protected Str myProfileNotActiveButtonName;
        protected Str myProfileActiveFontStyleName;
        protected Str myProfileNotActiveFontStyleName;
        protected string myPlayerNameItemTemplatePath;
        protected float myPlayerNameItemGap;

        /// <summary>
        /// Runs before base.onCreated and before any child lookup in onCreated, so an override
        /// changes which children and resources the window uses.
        /// </summary>
        protected virtual void setConstants()
        {
            this.mySlideAreaName = "NISlideAreaNew";
            this.mySelectPlayerButtonName = "SelectPlayerButton";
            this.myDeletePlayerButtonName = "DeletePlayerButton";
            this.myCreatePlayerButtonName = "CreatePlayerButton";
            this.myDeletePlayerWindowPath = GameSettings.DeletePlayerWindowPath;
            this.myCreatePlayerWindowPath1 = GameSettings.CreatePlayerWindowPath1;
            this.myInfoWindowPath = GameSettings.InfoWindowPath();
            this.myProfileActiveButtonName = Str.create("btnprofileactive");
            this.myProfileNotActiveButtonName = Str.create("btnprofilenoactive");
            this.myProfileActiveFontStyleName = Str.create("BrushtypeSemiboldNormalYellow38_OutlineDarkBlue");
            this.myProfileNotActiveFontStyleName = Str.create("BrushtypeSemiboldNormalBlue38_OutlineDarkBlue");
            this.myPlayerNameItemTemplatePath = "Data/Windows/PlayerNameItem";
            this.myPlayerNameItemGap = 0.05f;
        }

        protected override void onCreated()
        {
            this.setConstants();
            base.onCreated();
            this.mySlider = this.getChildByName<NISlideAreaNew>(this.mySlideAreaName);
            NIButtonMesh childByName1 = this.getChildByName<NIButtonMesh>(this.mySelectPlayerButtonName);
            if (childByName1 != null)
                childByName1.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
                {
                    if (this.mySelectedPlayerIndex < 0)
                        return;
                    // Asks the boot manager to switch to the chosen player, then the window
                    // destroys itself.
                    BaseBootManager.tryToChangePlayer(this.mySelectedPlayerIndex);
                    this.destroy();
                }));
            NIButtonMesh childByName2 = this.getChildByName<NIButtonMesh>(this.myDeletePlayerButtonName);
            if (childByName2 != null)
                childByName2.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
                {
                    if (this.mySelectedPlayerIndex < 0)
                        return;
                    // Deletion is offered only when more than one profile exists; with a single
                    // profile, an info window explains why it cannot be removed.
                    if (GameContext.userProfile.getPlayersCount() > 1)
                    {
                        DeletePlayerWindow windowWithFog = GameContext.windowManager.openWindowWithFog<DeletePlayerWindow>(this.myDeletePlayerWindowPath, WindowType.System);
                        // Rebuilding when the delete window closes refreshes the list and resets
                        // the selection to the current player.
                        windowWithFog.setClosedDelegate(() => this.setup());
                        windowWithFog.setPlayerIndex(this.mySelectedPlayerIndex);
                    }
                    else
                        GameContext.windowManager.openWindowWithFog<InfoWindow>(this.myInfoWindowPath, WindowType.System).setInfoText("%UNABLE_TO_DELETE_SINGLE_PROFILE%");
                }));
            NIButtonMesh childByName3 = this.getChildByName<NIButtonMesh>(this.myCreatePlayerButtonName);
            if (childByName3 != null)
                childByName3.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
                {
                    // At or above GameSettings.MaxPlayerProfilesNumber, an info message opens in
                    // place of the create window.
                    if (GameContext.userProfile.getPlayersCount() >= GameSettings.MaxPlayerProfilesNumber)
                        GameContext.windowManager.openWindowWithFog<InfoWindow>(this.myInfoWindowPath, WindowType.System).setInfoText("%REACHED_MAXIMUM_PLAYERS_NUMBER%");
                    else
                        GameContext.windowManager.openWindowWithFog<CreatePlayerWindow>(this.myCreatePlayerWindowPath1, WindowType.System).setClosedDelegate(() => this.setup());
                }));
            this.listenEvents<Collections.PlayerChangedEvent>((EventCallback<Collections.PlayerChangedEvent>) (evt => this.setup()));
            this.setup();
        }

        public override void onWindowOnTopEvent() => this.setup();

        private void setup()
        {
            // Both indices are reset to the current player, so any selection that was not applied
            // is lost on each rebuild.
            this.myLoggedPlayerIndex = GameContext.userProfile.getCurrentPlayerId();
            this.mySelectedPlayerIndex = GameContext.userProfile.getCurrentPlayerId();
            // Existing content is cleared before the grid is configured again with one row per
            // player.
            this.mySlider.resetContent();
            IGridLayout contentContainer = this.mySlider.getContentContainer();
            contentContainer.setGridItemTemplate(this.myPlayerNameItemTemplatePath);
            contentContainer.setParameters(1U, 0U, 0.0f, this.myPlayerNameItemGap);
            contentContainer.setup((uint) GameContext.userProfile.getPlayersCount(), (OnProvideViewDelegate) ((id, control) =>
            {
                BaseObject baseObject = (BaseObject) control;
                int playerIndexByLayoutItemId = this.getPlayerIndexByLayoutItemId(id);
                NIButtonMesh playerButton = baseObject.getChildByName<NIButtonMesh>("PlayerButton");
                TextObjectTMP playerTextName = baseObject.getChildByName<TextObjectTMP>("PlayerName");
                // The name is set before the button check, so a row without a PlayerButton still
                // shows its name but gets no highlight or click handling.
                playerTextName.setTextAsIs(GameContext.userProfile.getPlayerName(playerIndexByLayoutItemId));
                if (playerButton == null)
                    return;
                playerButton.setMesh(playerIndexByLayoutItemId == this.mySelectedPlayerIndex ? this.myProfileActiveButtonName : this.myProfileNotActiveButtonName);
                // The same stencil values go to the button renderer here and to the text material
                // below, so both are masked alike; updateShader applies them to the renderer.
                playerButton.myMeshAnimator.rendererHolder.StencilMask = 255;
                playerButton.myMeshAnimator.rendererHolder.StencilComp = 3;
                playerButton.myMeshAnimator.rendererHolder.updateShader();
                playerTextName.setFontStyle(playerIndexByLayoutItemId == this.mySelectedPlayerIndex ? this.myProfileActiveFontStyleName : this.myProfileNotActiveFontStyleName);
                playerTextName.getTextMesh().fontSharedMaterial.SetFloat("_Stencil", 255f);
                playerTextName.getTextMesh().fontSharedMaterial.SetFloat("_StencilComp", 3f);
                // Earlier listeners are removed, so a control passed to this provider more than
                // once keeps a single click handler.
                playerButton.removeAllListeners();
                playerButton.addListener((NIButtonBaseMesh.onButtonPressed) (btn =>
                {
                    // The previously selected row is restyled as inactive only if its view is
                    // visible. An off-screen row gets the right style when the provider next fills
                    // it, because the provider compares against mySelectedPlayerIndex.
                    BaseObject visibleItemView = (BaseObject) this.mySlider.getContentContainer().getVisibleItemView(this.getLayoutItemIdByPlayerIndex(this.mySelectedPlayerIndex));
                    if (visibleItemView != null)
                    {
                        NIButtonMesh previousButton = visibleItemView.getChildByName<NIButtonMesh>("PlayerButton");
                        if (previousButton != null)
                        {
                            previousButton.setMesh(this.myProfileNotActiveButtonName);
                            previousButton.myMeshAnimator.rendererHolder.StencilMask = 255;
                            previousButton.myMeshAnimator.rendererHolder.StencilComp = 3;
                            previousButton.myMeshAnimator.rendererHolder.updateShader();
                        }
                        TextObjectTMP previousTextName = visibleItemView.getChildByName<TextObjectTMP>("PlayerName");
                        if (previousTextName != null)
                            previousTextName.setFontStyle(this.myProfileNotActiveFontStyleName);
                    }
                    // The pressed row is styled as active and becomes the selection; nothing is
                    // applied until the select button is pressed.
                    btn.setMesh(this.myProfileActiveButtonName);
                    btn.myMeshAnimator.rendererHolder.StencilMask = 255;
                    btn.myMeshAnimator.rendererHolder.StencilComp = 3;
                    btn.myMeshAnimator.rendererHolder.updateShader();
                    playerTextName.setFontStyle(this.myProfileActiveFontStyleName);
                    this.mySelectedPlayerIndex = playerIndexByLayoutItemId;
                }));
            }));
        }

        /// <summary>
        /// Row 0 is the current player and the other players follow in index order: with current
        /// player 2 and four players, rows 0, 1, 2 and 3 map to players 2, 0, 1 and 3.
        /// </summary>
        private int getPlayerIndexByLayoutItemId(int id)
        {
            if (id == 0)
                return GameContext.userProfile.getCurrentPlayerId();
            return id <= GameContext.userProfile.getCurrentPlayerId() ? id - 1 : id;
        }

        /// <summary>
        /// Inverse of getPlayerIndexByLayoutItemId: with current player 2, players 2, 0, 1 and 3
        /// map to rows 0, 1, 2 and 3.
        /// </summary>
        private int getLayoutItemIdByPlayerIndex(int playerIndex)
        {
            if (playerIndex == GameContext.userProfile.getCurrentPlayerId())
                return 0;
            return playerIndex <= GameContext.userProfile.getCurrentPlayerId() ? playerIndex + 1 : playerIndex;
        }
    }
}
