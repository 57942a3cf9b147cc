/// <summary>
/// Central registry of scene object names, animator state names and tuning numbers, grouped per
/// game entity in nested static classes, plus one lookup helper. FindByName wraps GameObject.Find
/// and logs a miss but still returns null, so every caller must check the result. PurchaseListener
/// and Purchaser use it with the Ads and Purchaser names to locate the banner, the remove-ads
/// button and the listener object at run time.
/// </summary>
public static class Objects
{
    public static UnityEngine.GameObject FindByName(string name)
    {
        // GameObject.Find matches by name among active objects only, so an inactive object with
        // the right name still yields null here.
        UnityEngine.GameObject result = UnityEngine.GameObject.Find(name);
        if (result == null)
        {
            UnityEngine.Debug.Log($"Game obejct with name '{name}' not found");
        }

        return result;
    }
    
    public static class GameManager
    {
        /// <summary>
        /// Unlike most fields in this class, the names in GameManager and MainCamera are not
        /// readonly, so an assignment anywhere changes the value every later reader sees.
        /// </summary>
        public static string Name = "GameManager";
    }

    public static class MainCamera
    {
        public static string Name = "MainCamera";
        public static string BoundLeft = "Camera Bound Left";
        public static string BoundRight = "Camera Bound Right";
        public static string BoundBottom = "Camera Bound Bottom";
        public static string BoundTop = "Camera Bound Top";

        /// <summary>
        /// MinZoom 7.5 and MaxZoom 10.0 form a range 2.5 wide, so MinZoom must stay below MaxZoom
        /// for the pair to describe a range at all.
        /// </summary>
        public static readonly float LookOffsetX = 2.0f;
        public static readonly float MinZoom = 7.5f;
        public static readonly float MaxZoom = 10.0f;
    }   
    
    public static class Player
    {
        public static readonly float MaxWalkSpeed = 10.0f;
        public static readonly float FireInterval = 0.2f;
        public static readonly string Name = "Player";
        public static readonly string Collider = "Collider";
        public static readonly string LaserSource = "LaserSource";
        public static readonly string SoundSource = "SoundSource";
        public static readonly int MaxHealth = 3;

        public static class Animation
        {
            /// <summary>
            /// The string values are literal state names that differ from the field names, e.g.
            /// JumpState holds "playerFalling", so search by value when matching them to animator
            /// assets.
            /// </summary>
            public static readonly string WalkState = "playerRunning";
            public static readonly string JumpState = "playerFalling";
            public static readonly string NoseState = "playerPickingNose";
        } 
    }

    public static class Laser
    {
        public static readonly float BeamSpeed = 25.0f;
        public static readonly float BeamTimeToLive = 5f;
        public static readonly float BangTimeToLive = 0.2f;

        public static class PlayerSource
        {
            /// <summary>
            /// Both source offsets share X 1.147 and differ only in Y, 1.37 versus 1.164, so the
            /// jump state's offset sits 0.206 higher than the idle one.
            /// </summary>
            public static readonly UnityEngine.Vector2 ForIdleState = new UnityEngine.Vector2(1.147f, 1.164f);
            public static readonly UnityEngine.Vector2 ForJumpState = new UnityEngine.Vector2(1.147f, 1.37f);
        }
        
        public static class Animation
        {
            public static readonly string BangAnimationTrigger = "playBang";
        }
    }

    public static class Explosion
    {
        public static readonly float HitTime = 0.25f;
        public static readonly float TimeToLive = 1f;
        public static readonly float BaseScale = 1.25f;
    }
    
    public static class MagneticField
    {
        public static readonly string Name = "MagneticField";
        public static readonly float WaveSpeed = 3.0f;
    }
    
    public static class LollySmall
    {
        public static readonly string BalloonName = "Balloon";
        /// <summary>
        /// GreenBulb and RedBulb hold the same values here and in LollyBig, so a name search over
        /// the whole scene cannot tell the two entities' bulbs apart.
        /// </summary>
        public static readonly string GreenBulb = "GreenBulb";
        public static readonly string RedBulb = "RedBulb";
        public static readonly string TransformFlash = "TransformFlash";

        public static class Animation
        {
            public static readonly string LookLeftState = "lookingLeft";
            public static readonly string LookRightState = "lookingRight";
            public static readonly string FedUpState = "fedUp";
        }
    }

    public static class LollyBig
    {
        public static readonly float WalkSpeed = 0.08f;
        public static readonly string GreenBulb = "GreenBulb";
        public static readonly string RedBulb = "RedBulb";
        public static readonly string LeftGroundCheck = "LeftGroundCheck";
        public static readonly string RightGroundCheck = "RightGroundCheck";
        public static readonly string LeftWallCheck = "LeftWallCheck";
        public static readonly string RightWallCheck = "RightWallCheck";
        public static readonly string RightArmHurt = "RightArmHurt";
        public static readonly string LeftArmHurt = "LeftArmHurt";
        public static readonly string LeftPlayerCheck = "LeftPlayerCheck";
        public static readonly string RightPlayerCheck = "RightPlayerCheck";

        public static class Animation
        {
            public static readonly string WalkLeftState = "walkingLeft";
            public static readonly string WalkRightState = "walkingRight";
            public static readonly string AttackLeftState = "attackLeft";
            public static readonly string AttackRightState = "attackRight";
            public static readonly string AttackCenterState = "attackCenter";
            public static readonly string HangState = "hang";
        }
    }

    public static class Rover
    {
        /// <summary>
        /// Rover values contain spaces, e.g. "Hand Right" and "Left Eye Bulb"; a name lookup must
        /// match them exactly, spaces and case included.
        /// </summary>
        public static readonly string Legs = "Legs";
        public static readonly string Body = "Body";
        public static readonly string HandRight = "Hand Right";
        public static readonly string Blaster = "Blaster";
        public static readonly string Pump = "Pump";
        public static readonly string LeftBulb = "Left Eye Bulb";
        public static readonly string RighBulb = "Right Eye Bulb";
        public static readonly string WallCheck = "Wall Check";
        public static readonly string GroundCheck = "Ground Check";
        public static readonly string LaserRay = "Laser Ray";
        public static readonly string LaserPrepare = "Prepare";
        public static readonly string LaserSource = "Source";

        public static class Animation
        {
            public static readonly string WalkState = "Walk";
            public static readonly string StompState = "Stomp";
        }

        public static class Plasma
        {
            public static readonly string WallCheck = "Wall Check";
            public static readonly string GroundCheck = "Ground Check";
        }
    }

    public static class MetalBridge
    {
        public static readonly string Platform = "Platform";
        public static readonly string Wheel = "Wheel";
    }

    public static class ThunderItem
    {
        public static class Animation
        {
            public static readonly string CollectedState = "collected";
        }
    }

    public static class Ads
    {
        /// <summary>
        /// PurchaseListener passes both names to FindByName when the remove-ads product completes,
        /// hiding the banner and destroying the button.
        /// </summary>
        public static readonly string BannerName = "Ads Banner";
        public static readonly string RemoveAdsButton = "RemoveAdsButton";
    }

    public static class Purchaser
    {
        /// <summary>
        /// Purchaser.NotifyPurchaseListenerIfAny looks up this name; without an active object of
        /// that name carrying PurchaseListener, completed purchases are recorded but no listener
        /// runs.
        /// </summary>
        public static readonly string Listener = "PurchaseListener";
    }

}
