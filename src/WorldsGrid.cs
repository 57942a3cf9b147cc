/*
 * Builds the world selection grid in Start: it takes the world list from the WorldChooser on the
 * object named WorldChooseManager, instantiates one WorldItem per world with its sprite, name and
 * lock state, and appends an under-construction cell last. Clicking a locked cell starts the
 * roofs-and-walls purchase; otherwise the world is stored in ChooseLevelArguments and the level
 * chooser opens. The x position is saved in ChooseWorldArguments on every click and restored after
 * building, so returning to this screen keeps the scroll. UnlockWorldRoofsAndWalls clears the lock
 * on the cell whose world directory is "city".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/**
 * Page that contains list of Worlds. The user chooses the World he wants to play.
 */
public class WorldsGrid : MonoBehaviour {
    public GameObject worldSelectItem;
    public GameObject underConstructionItem;
    public TransitionManager transitionManager;
    public Purchaser purchaser;
    private Game game;

    /// <summary>
    /// Cell for the world whose directory is "city"; set in Start and left null if no such world
    /// exists.
    /// </summary>
    private WorldItem worldRoofsAndWalls;
    private readonly string WorldChooseManagerName = "WorldChooseManager";

    // Start is called before the first frame update
    void Start() {
        IList<World> worlds = Objects.FindByName(WorldChooseManagerName)
            .GetComponent<WorldChooser>()
            .GetWorlds();
        Debug.Log(string.Format("Worlds count: {0}", worlds.Count));
        foreach (World world in worlds) {
            string name = world.GetName();
            string dir = world.GetDirectory();
            // Lock state is decided once here; afterwards only SetNeedToPay calls, such as from
            // UnlockWorldRoofsAndWalls, change it.
            bool needToPay = CheckNeedToPay(world);
            Sprite sprite = Resources.Load<Sprite>(world.GetImagePath());

            // Parented to this transform so the cell joins the grid.
            WorldItem cell = Instantiate(worldSelectItem, transform).GetComponent<WorldItem>();
            if (dir.Equals("city")) {
                worldRoofsAndWalls = cell;
            }

            // A missing sprite throws, ending Start before the remaining worlds and the
            // under-construction cell are created.
            if (sprite) {
                cell.SetSprite(sprite);
                cell.SetNeedToPay(needToPay);
                cell.SetName(name);

                // The lambda captures this iteration's cell and world, as C# foreach gives each
                // iteration its own variable.
                cell.SetClickListener(() => {
                    SaveScrollViewPosition();
                    SoundManager.PlayOnce(Audio.UI_BUTTON_CLICK);
                    // Reads the cell's current state, so a cell unlocked after a purchase opens
                    // the level chooser instead.
                    if (cell.IsNeedToPay()) {
                        // Only the city world can be locked here, because CheckNeedToPay returns
                        // false for any world without a product ID.
                        purchaser.BuyRoofsAndWallsWorld();
                    }
                    else {
                        ChooseLevelArguments.selectedWorld = world;
                        transitionManager.GoToLevelChooser();
                    }
                });
            }
            else {
                throw new Exception("Sprite not found: " + world.GetImagePath());
            }
        }

        Instantiate(underConstructionItem, transform);
        RestoreScrollViewPosition();
    }

    public void UnlockWorldRoofsAndWalls() {
        if (worldRoofsAndWalls) {
            worldRoofsAndWalls.SetNeedToPay(false);
        }
    }

    private string FindProductIdForWorld(World world) {
        switch (world.GetDirectory()) {
            case "city":
                return Products.WorldRoofsAndWalls;
        }

        return null;
    }

    private bool CheckNeedToPay(World world) {
        if (world.NeedToPay()) {
            var productId = FindProductIdForWorld(world);
            // A world marked as paid but with no mapped product is logged and treated as free
            // rather than locked.
            if (productId == null) {
                AnalyticsManager.PurchaserFlowError("Can't find product ID for the world: " + world.GetName());
                return false;
            }

            // Locked only until the product is recorded as bought.
            return !Purchaser.IsProductBought(productId);
        }

        return false;
    }

    private void SaveScrollViewPosition() {
        var rt = GetComponent<RectTransform>();
        // Only x is stored; on restore y keeps its current value.
        ChooseWorldArguments.scrollPosition = rt.position.x;
    }

    private void RestoreScrollViewPosition() {
        var rt = GetComponent<RectTransform>();
        var pos = rt.position;
        var x = ChooseWorldArguments.scrollPosition;
        // The Vector2 converts to a Vector3 with z set to 0.
        rt.position = new Vector2(x, pos.y);
    }
}
