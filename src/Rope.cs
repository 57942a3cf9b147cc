/*
 * A rope that keeps hangObject frozen until a collider tagged Player Laser or Mob Laser hits it
 * inside the rope's span while it is visible. Start freezes the object, builds one box collider
 * over both rope sprites and records the vertical gap between the bottom part and hangObject. A
 * break plays a sound and waits SoundManager.AudioDelay. It then resizes both rope sprites so they
 * meet at the hit height, shows the cut sprites, turns off the collider and unfreezes the object.
 * The bottom part then follows the falling object while it fades, and is destroyed.
 */
using System.Collections;
using UnityEngine;

public class Rope : MonoBehaviour
{
    private class TopPart
    {
        public GameObject root;
        public SpriteRenderer hang;
        public SpriteRenderer rope;
        public SpriteRenderer cut;
    }

    private class BottomPart
    {
        public SpriteRenderer cut;
        public SpriteRenderer rope;
        public SpriteRenderer hang;
        public SpriteRenderer clip;
        public GameObject root;
    }

    private const int maxHitPoints = 10;

    public GameObject hangObject;

    private readonly RaycastHit2D[] hitPointResults = new RaycastHit2D[maxHitPoints];

    private readonly string TopPartName = "Top";
    private readonly string BottomPartName = "Bottom";
    private readonly string HangName = "Hang";
    private readonly string RopeName = "Rope";
    private readonly string CutName = "Cut";
    private readonly string ClipName = "Clip";

    private TopPart topPart = new TopPart();
    private BottomPart bottomPart = new BottomPart();

    private float diffY;
    private bool broken;

    void Start()
    {
        // Start throws before any other setup if the object is missing.
        if (hangObject == null)
        {
            throw new System.Exception("Assign hangObject first!");
        }

        // Frozen so the hung object stays in place until the rope breaks.
        SetHangObjectFixed(true);
        FindParts();
        CreateRopeCollider();

        // Needs FindParts first. The gap lets FallBottomPart keep the bottom part at the same
        // height above the falling object.
        diffY = bottomPart.root.transform.position.y - hangObject.transform.position.y;
    }

    void SetHangObjectFixed(bool fix)
    {
        // Unfreezing keeps rotation locked, so the object falls without spinning.
        hangObject.GetComponent<Rigidbody2D>().constraints = fix ? RigidbodyConstraints2D.FreezeAll : RigidbodyConstraints2D.FreezeRotation;
    }

    void FindParts()
    {
        topPart.root = transform.Find(TopPartName).gameObject;
        topPart.hang = topPart.root.transform.Find(HangName).GetComponent<SpriteRenderer>();
        topPart.rope = topPart.root.transform.Find(RopeName).GetComponent<SpriteRenderer>();
        topPart.cut = topPart.root.transform.Find(CutName).GetComponent<SpriteRenderer>();


        bottomPart.root = transform.Find(BottomPartName).gameObject;
        bottomPart.hang = bottomPart.root.transform.Find(HangName).GetComponent<SpriteRenderer>();
        bottomPart.rope = bottomPart.root.transform.Find(RopeName).GetComponent<SpriteRenderer>();
        bottomPart.cut = bottomPart.root.transform.Find(CutName).GetComponent<SpriteRenderer>();
        bottomPart.clip = bottomPart.root.transform.Find(ClipName).GetComponent<SpriteRenderer>();
    }

    void CreateRopeCollider()
    {
        var ropeCollider = gameObject.AddComponent<BoxCollider2D>();
        // Positions are sprite centers, so the edges are center plus or minus half the height.
        // Example: center 5, height 4 gives a top end of 7.
        var topEnd = topPart.rope.transform.position.y + topPart.rope.size.y / 2;
        var bottomEnd = bottomPart.rope.transform.position.y - bottomPart.rope.size.y / 2;
        var thickness = bottomPart.rope.size.x;
        // Example: topEnd 7, bottomEnd 1, object at y 4. offsetY is 3, the size is 6 and the
        // offset y is 3-3=0, so the collider spans 1 to 7.
        var offsetY = topEnd - transform.position.y;

        ropeCollider.size = new Vector2(thickness, topEnd - bottomEnd);
        ropeCollider.offset = new Vector2(ropeCollider.offset.x, offsetY - ropeCollider.size.y / 2);
    }

    bool IsRopeVisible()
    {
        return topPart.rope.isVisible;
    }
    
    public void Break(float breakY)
    {
        // Nothing happens if the rope is already broken or if no camera is rendering the top rope
        // sprite.
        if (broken || !IsRopeVisible())
        {
            return;
        }

        var centerX = topPart.rope.transform.position.x;
        var topY = topPart.rope.transform.position.y + topPart.rope.size.y / 2;
        var bottomY = bottomPart.rope.transform.position.y - bottomPart.rope.size.y / 2;
        var thickness = bottomPart.rope.size.x;

        // The hit must fall strictly inside the span. broken is set before the coroutine starts,
        // so hits during the audio delay are ignored.
        if (breakY < topY && breakY > bottomY)
        {
            broken = true;

            StartCoroutine(PerformBreak(breakY, centerX, topY, bottomY, thickness));
        }
    }

    IEnumerator PerformBreak(float breakY, float centerX, float topY, float bottomY, float thickness)
    {
        SoundManager.PlayOnce(Audio.ROPE_BREAK);
        
        yield return new WaitForSeconds(SoundManager.AudioDelay);

        // Only the cut sprites' y changes, so their x placement stays as set up.
        var topCutX = topPart.cut.transform.position.x;
        var bottomCutX = bottomPart.cut.transform.position.x;

        // top
        topPart.rope.size = new Vector2(thickness, topY - breakY);
        // Example: topY 7 and breakY 4 give a height of 3 and a center of 5.5, so the top sprite
        // ends exactly at the cut.
        topPart.rope.transform.position = new Vector2(centerX, topY - topPart.rope.size.y / 2);

        topPart.cut.enabled = true;
        topPart.cut.transform.position = new Vector2(topCutX, breakY);

        // bottom
        bottomPart.rope.size = new Vector2(thickness, breakY - bottomY);
        // Example: bottomY 1 and breakY 4 give a height of 3 and a center of 2.5.
        bottomPart.rope.transform.position = new Vector2(centerX, bottomY + bottomPart.rope.size.y / 2);

        bottomPart.cut.enabled = true;
        bottomPart.cut.transform.position = new Vector2(bottomCutX, breakY);

        // disable collider
        gameObject.GetComponent<BoxCollider2D>().enabled = false;

        // move hang object
        SetHangObjectFixed(false);

        // Starts only after the object is unfrozen, so the bottom part follows it as it falls.
        StartCoroutine(FallBottomPart());
    }

    IEnumerator FallBottomPart()
    {
        var alpha = 1f;

        // Alpha drops 4 per second, so this lasts about 0.25 seconds. Each frame the part is moved
        // to the hang object's y plus diffY.
        while (alpha > 0)
        {
            SetBottomPartAlpha(alpha);

            alpha -= Time.deltaTime * 4;
            var position = bottomPart.root.transform.position;

            var bottomPartY = hangObject.transform.position.y + diffY;
            bottomPart.root.transform.position = new Vector2(position.x, bottomPartY);

            // Destroyed as soon as alpha goes below zero.
            if (alpha < 0)
            {
                Destroy(bottomPart.root);
                break;
            }
            
            yield return null;
        }
    }

    void SetBottomPartAlpha(float alpha)
    {
        // Pure white, so any tint on these sprites is replaced.
        var color = new Color(1f, 1f, 1f, alpha);

        bottomPart.cut.color = color;
        bottomPart.rope.color = color;
        bottomPart.hang.color = color;
        bottomPart.clip.color = color;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        var contacts = collision.contacts;

        if (contacts != null && contacts.Length > 0)
        {
            if (CanBreak(collision.gameObject))
            {
                // Only the first contact's height is used as the cut point.
                var point = contacts[0]; 
                Break(point.point.y);
            }
        }
    }

    bool CanBreak(GameObject gameObject)
    {
        return gameObject.tag == "Player Laser" || gameObject.tag == "Mob Laser";
    }
}
