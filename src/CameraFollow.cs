/*
 * Moves an orthographic camera each frame to follow the player, adding earthquake shake and a
 * horizontal look-ahead, and keeps the view inside a rectangle marked by four helper sprites.
 * Start caches the player, the camera, the earthquake and the helpers. Update first eases the
 * zoom, then recomputes the bounds from the new size, then places the camera. The bounds must come
 * after the zoom step because they depend on the visible half-width and half-height.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFollow : MonoBehaviour {

    private Player player;
    private Rigidbody2D playerRigidbody;
    private Transform playerTransform;
    private Camera mainCamera;
    private Earthquake earthquake;
    private SpriteRenderer leftBoundHelper;
    private SpriteRenderer rightBoundHelper;
    private SpriteRenderer bottomBoundHelper;
    private SpriteRenderer topBoundHelper;
    private float offsetX;
    private float boundLeft;
    private float boundRight;
    private float boundBottom;
    private float boundTop;
    private Zoom zoom;

    /// <summary>
    /// The helper sprites are tinted clear so they don't show, while their positions and extents
    /// still feed DetermineCameraBounds.
    /// </summary>
    private void Start() {
        leftBoundHelper = Objects.FindByName(Objects.MainCamera.BoundLeft).GetComponent<SpriteRenderer>();
        rightBoundHelper = Objects.FindByName(Objects.MainCamera.BoundRight).GetComponent<SpriteRenderer>();
        bottomBoundHelper = Objects.FindByName(Objects.MainCamera.BoundBottom).GetComponent<SpriteRenderer>();
        topBoundHelper = Objects.FindByName(Objects.MainCamera.BoundTop).GetComponent<SpriteRenderer>();
        player = Objects.FindByName(Objects.Player.Name).GetComponent<Player>();
        playerRigidbody = Objects.FindByName(Objects.Player.Name).GetComponent<Rigidbody2D>();
        playerTransform = player.transform;
        mainCamera = GetComponent<Camera>();
        earthquake = GameManager.GetEarthquake();

		leftBoundHelper.color = Color.clear;
		rightBoundHelper.color = Color.clear;
		bottomBoundHelper.color = Color.clear;
		topBoundHelper.color = Color.clear;
	}

    /// <summary>
    /// view is the half-width of the visible area: orthographicSize times the aspect ratio, so size
    /// 5 on 1920x1080 gives about 8.89. Each bound puts the camera centre where the view edge meets
    /// the helper's inner edge; a left helper at x = 0 with extent 0.5 gives boundLeft = 9.39.
    /// </summary>
    private void DetermineCameraBounds() {
        float orthographicSize = mainCamera.orthographicSize;
        float view = orthographicSize * Screen.width / Screen.height;

        // Calculate camera bounds.
        boundLeft = leftBoundHelper.transform.position.x + view + leftBoundHelper.bounds.extents.x;
        boundRight = rightBoundHelper.transform.position.x - view - rightBoundHelper.bounds.extents.x;
        boundBottom = bottomBoundHelper.transform.position.y + orthographicSize + bottomBoundHelper.bounds.extents.y;
        boundTop = topBoundHelper.transform.position.y - orthographicSize - topBoundHelper.bounds.extents.y;
    }

    private void Update() {
        // Adjust camera zoom.
        ManageCameraZoom();

        // Determine real camera bounds.
        DetermineCameraBounds();

        // Get camera position.
        Vector3 cameraPos = mainCamera.transform.position;

        // Calculate earthquake shake amount.
        float shakeX = playerTransform.position.x + earthquake.GetShakeX();
        float shakeY = playerTransform.position.y + earthquake.GetShakeY();

        // Camera Z-depth
        float cameraZ = cameraPos.z;

        // Smooth look offsetX.
        float lookOffset = Objects.MainCamera.LookOffsetX;
        // offsetX eases toward plus or minus LookOffsetX by three times the remaining gap per
        // second; going from 0 toward 2 with deltaTime 0.02, it moves 0.12. The clamp after this
        // keeps it within the look offset.
        float lookOffsetTarget = lookOffset * (player.IsLookingLeft() ? -1f : 1f);
        if (offsetX > lookOffsetTarget) {
            offsetX -= (Mathf.Abs(offsetX - lookOffsetTarget) * Time.deltaTime) * 3f;
        } else if (offsetX < lookOffsetTarget) {
            offsetX += (Mathf.Abs(offsetX - lookOffsetTarget) * Time.deltaTime) * 3f;
        }
        if (offsetX >= lookOffset) {
            offsetX = lookOffset;
        } else if (offsetX <= -lookOffset) {
            offsetX = -lookOffset;
        }

        // Clamp camera bounds.  
        float cameraBoundedX = shakeX + offsetX;
        float cameraBoundedY = shakeY;
        if (cameraBoundedX < boundLeft) {
            cameraBoundedX = boundLeft;
        } else if (cameraBoundedX > boundRight) {
            cameraBoundedX = boundRight;
        }
        if (cameraBoundedY < boundBottom) {
            cameraBoundedY = boundBottom;
        } else if (cameraBoundedY > boundTop) {
            cameraBoundedY = boundTop;
        }
		
		// Set camera position and depth.
		mainCamera.transform.position = new Vector3(cameraBoundedX, cameraBoundedY, cameraZ);
    }

    /// <summary>
    /// Each frame the size closes 4 × deltaTime of its gap to MaxZoom or MinZoom, whichever the
    /// player requests. Easing from 5 toward 7 with deltaTime 0.02, it grows by 0.16, and the clamp
    /// keeps it in range.
    /// </summary>
    private void ManageCameraZoom() {
        zoom = player.RequiredCameraZoom();
        float zoomSize = mainCamera.orthographicSize;
        if (zoom == Zoom.MAX) {
            zoomSize += ((Objects.MainCamera.MaxZoom - zoomSize) * Time.deltaTime) * 4f;
        } else {
            zoomSize -= ((zoomSize - Objects.MainCamera.MinZoom) * Time.deltaTime) * 4f;
        }
        zoomSize = Mathf.Clamp(zoomSize, Objects.MainCamera.MinZoom, Objects.MainCamera.MaxZoom);
        mainCamera.orthographicSize = zoomSize;
    }
}
