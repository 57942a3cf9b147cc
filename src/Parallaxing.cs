/*
 * Builds a row of sprite tiles under this object and moves them every LateUpdate so the row
 * scrolls behind the main camera at speedFactor times its motion. Start measures the camera's
 * visible width, sizes the row to cover it, and creates the tiles. LateUpdate then uses the cached
 * tiles, spriteWidth and totalWidth.
 */
using UnityEngine;

public class Parallaxing : MonoBehaviour
{
    public Sprite sprite;
    public int orderInLayer;
    public float brightness = 1.0f;
    public float speedFactor = 1.0f;
    public float bottomFactor = 0.5f;
    public bool flipHorizontal;

    private Camera mainCamera;
    private GameObject[] tiles;
    private float totalWidth;
    private float bottomPadding;
    private float viewPortWidth;
    private float spriteWidth;
    private float offset;

    // Start is called before the first frame update
    private void Start()
    {
        mainCamera = Objects.FindByName(Objects.MainCamera.Name).GetComponent<Camera>();
        spriteWidth = GetSpriteWidth();

        // Visible world width of an orthographic camera is twice its size times the aspect ratio,
        // e.g. size 5 on 1920x1080 gives about 17.8 units.
        viewPortWidth = mainCamera.orthographicSize * Screen.width * 2f / Screen.height;
        bottomPadding = bottomFactor * Screen.height;

        // Three tiles beyond the number that fit in the view cover the wrap gap, e.g. 17.8 units
        // with 4-unit sprites gives 4 + 3 = 7 tiles.
        var numTiles = (int)(viewPortWidth / spriteWidth) + 3;
        if (numTiles < 2)
        {
            numTiles = 2;
        }
        tiles = new GameObject[numTiles];
        totalWidth = numTiles * spriteWidth;

        for (var i = 0; i < numTiles; i++)
        {
            tiles[i] = AddChildTile();
        }
    }

    private void LateUpdate()
    {
        offset = mainCamera.transform.position.x;

        for (var i = 0; i < tiles.Length; i++)
        {
            GameObject tile = tiles[i];
            // Centres the row on the camera, then shifts it by the scrolled distance modulo one
            // sprite width, so the tiles drift and snap back by exactly one tile, which repeats
            // seamlessly.
            var x = offset + i * spriteWidth - totalWidth / 2 +
                    spriteWidth / 2 - offset * speedFactor % spriteWidth;
            // Puts the sprite's bottom edge bottomFactor of the view height above the bottom of
            // the view.
            var y = mainCamera.transform.position.y - mainCamera.orthographicSize + sprite.bounds.extents.y + mainCamera.orthographicSize * 2f * bottomFactor;
            tile.transform.position = new Vector2(x, y);
        }
    }

    private float GetSpriteWidth()
    {
        return sprite.bounds.size.x;
    }

    private GameObject AddChildTile()
    {
        var child = new GameObject();
        SpriteRenderer renderer = child.AddComponent<SpriteRenderer>();
        child.transform.parent = gameObject.transform;
        // A negative x scale mirrors the tile.
        renderer.transform.localScale = new Vector2(flipHorizontal ? -1 : 1, 1);

        renderer.sprite = sprite;
        renderer.color = new Color(brightness, brightness, brightness);
        // Tiles draw on the Parallax sorting layer and are ordered within it by orderInLayer.
        renderer.sortingLayerName = "Parallax";
        renderer.sortingOrder = orderInLayer;

        return child;
    }
}
