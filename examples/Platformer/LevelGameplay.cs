// The level's gameplay objects (scene data in Unity, not here), built by BuildGameplay into the level scene (LevelScene.cs): each with the components, inspector fields, tags,
// layers and child names its script looks up, and the animation events its clips carried (Animator.AddEvent).
// Laid out along the floor (top at y = 0) from left to right, so a player walking right meets them in turn
// (a jump is about 3 units high and 9 long at full speed):
//   x = 4, 5, 6, 7   thunder items at body height (walk through them)
//   x = 17           spikes (0.6 high: walking into them kills) with a thunder item above them at y = 4.5:
//                    jumping from x 10..15 clears the spikes and takes the item
//   x = 28           "Dead Hurt" pool (walking into it kills): jump from x 21..26
//   x = 36 / 40      green key / green metal door (its "Panel" is the 2 units in front of it)
//   x = 44 / 48      pink key / pink metal door
//   x = 52 / 56      yellow key / yellow metal door
//   x = 61           "Single Hurt" plate (one health)
//   x = 66 / 70      power button (walk onto it) / electric door fed by the button's wire
//   x = 76 / 77.6    TNT box / wooden box behind it (shoot the TNT; standing against it, the blast hurts)
//   x = 85.5 / 87    wooden box hanging at y 6..7.5 from a rope at x = 87 (y 2.8..12): walking on passes under
//                    the rope; standing under the box (x 84.5..86), jump and fire to cut the rope: the box drops
//   x = 94           breakable wall (3 laser hits)
//   x = 105          LollySmall on a shelf (x 104.4..107.6, top y = 3): it turns when shot (jump and fire) and
//                    gets fed up when you come within 4 units below it, then turns into a LollyBig
//   x = 130          Rover, facing left (5 laser hits)
//   x = 145          turret, facing left: fires while on screen (3 laser hits)
//   x = 152          power button feeding the magnetic field and the connector's wire in
//   x = 157.5..162.5 magnetic field (top y = 7.5) over a LollyBig standing at x = 160.5: powered, it lifts the
//                    LollyBig to hang with its feet at y 5 (walk on under it); its right arm then enters the
//                    connector at x = 161.3, y = 6.6, which passes the power on to the bridge's wire
//   x = 166..178     a gap in the floor ("Dead Hurt" at its bottom); the metal bridge's wheel at x = 166, its platform
//                    drawn back to the left under the floor's top: powered, it slides out over the gap in about 4 s
//   x = 182 / 186.8  box factories at y = 8 fed by the spring button at x = 186: the first (fed through the button's
//                    wire) drops a TNT box into the trash area under it (x 180..182.5, y 3..5), the second a wooden box
//                    onto the button (walk on, or it breaks on the player's head)
//   x = 205          Rover gate (looking left): a Rover at the start and again 1..3 s after the player destroys it
//   x = 222          sign: walking under it frees its board (hung at y 3.5..4.5), which drops to the floor
//   x = 230..234     camera zoom area (zoom out)
//   x = 245          "Level Finish" (LevelScene.cs)
using UnityEngine;

namespace PlatformerExample
{
    public static partial class PlatformerScenes
    {
        static int colliders, explodable, mob, rope;

        /// <summary>Creates the gameplay objects in the level scene being built.</summary>
        static void BuildGameplay()
        {
            colliders = LayerMask.NameToLayer("Colliders");
            explodable = LayerMask.NameToLayer("Explodable");
            mob = LayerMask.NameToLayer("Mob");
            rope = LayerMask.NameToLayer("Rope");

            GameObject explosion = ExplosionPrefab();

            foreach (float x in new[] { 4f, 5f, 6f, 7f }) Thunder(new Vector2(x, 1f));
            Thunder(new Vector2(17f, 4.5f));

            GameObject spikes = Solid("Spikes", null, new Vector2(17f, 0.3f), new Vector2(1.5f, 0.6f), "spikes");
            spikes.AddComponent<Spikes>();
            Area("Acid Pool", new Vector2(28f, 0.2f), new Vector2(1.5f, 0.4f), "Dead Hurt");

            (float key, float door, DoorKeyColor color)[] doors =
            {
                (36f, 40f, DoorKeyColor.GREEN), (44f, 48f, DoorKeyColor.PINK), (52f, 56f, DoorKeyColor.YELLOW)
            };
            foreach (var d in doors)
            {
                Key(d.color, new Vector2(d.key, 1.2f));
                GameObject metalDoor = Door("Metal Door (" + d.color + ")", d.door);
                metalDoor.AddComponent<MetalDoor>().color = d.color;
                Sprite(Part("Key Sign", metalDoor, new Vector2(-0.8f, 3f), 0.4f), "door_key_sign");
                Sprite(Part("Ok Sign", metalDoor, new Vector2(-0.8f, 3f), 0.4f), "door_ok_sign");
                GameObject panel = Part("Panel", metalDoor, new Vector2(-1.5f, 1.5f), 1f);
                Collider(panel, new Vector2(2f, 3f), true);
                var check = panel.AddComponent<TriggerCheck>();
                check.checkCollidersLayer = false;
                check.checkPlayerLayer = true;
            }

            Area("Hot Plate", new Vector2(61f, 0.25f), new Vector2(1f, 0.5f), "Single Hurt");

            GameObject button = PowerButton(66f);
            Door("Electric Door", 70f).AddComponent<ElectricDoor>().wire = PowerWire("Wire", button, new Vector2(2f, 10f));

            TntBox(new Vector2(76f, 0.75f), explosion);
            WoodenBox(new Vector2(77.6f, 0.75f));

            GameObject hanging = WoodenBox(new Vector2(85.5f, 6.75f));
            Rope(new Vector2(87f, 12f), 9.2f).hangObject = hanging;

            GameObject wall = Solid("Breakable Wall", null, new Vector2(94f, 3f), new Vector2(1f, 6f), "breakable_wall");
            wall.layer = explodable;
            var wallEntity = wall.AddComponent<BreakableEntity>();
            wallEntity.health = 3;
            wallEntity.explosion = explosion;
            wallEntity.explosionAffectsBoxes = true;

            GameObject smoke = Host.Prefab("Lolly Smoke Cloud");
            Sprite(smoke, "lolly_smoke");
            smoke.AddComponent<LollySmokeCloud>();
            Solid("Shelf", null, new Vector2(106f, 2.75f), new Vector2(3.2f, 0.5f), "shelf");
            LollySmall(new Vector2(105f, 3f), LollyBig(Vector2.zero, smoke, true));
            Rover(new Vector2(130f, 0f), explosion);
            Turret(new Vector2(145f, 0.75f), explosion);

            GameObject magnetButton = PowerButton(152f);
            MagneticField(new Vector2(160f, 7.5f), new Vector2(5f, 7.5f), PowerWire("Wire", magnetButton, new Vector2(4f, 20f)));
            LollyBig(new Vector2(160.5f, 0f), smoke, false);
            var connector = Object("Connector", null, new Vector2(161.3f, 6.6f), Vector2.one).AddComponent<Connector>();
            connector.wireIn = PowerWire("Connector Wire", magnetButton, new Vector2(8f, 20f));
            connector.wireOut = MetalBridge(166f);
            Sprite(connector.gameObject, "connector");
            Collider(connector.gameObject, Vector2.one, true);
            Sprite(Part("Button", connector.gameObject, new Vector2(0f, 1.1f), 0.4f), "connector_button");
            Sprite(Part("Green Bulb Left", connector.gameObject, new Vector2(-0.3f, 0.6f), 0.2f), "bulb_green");
            Sprite(Part("Green Bulb Right", connector.gameObject, new Vector2(0.3f, 0.6f), 0.2f), "bulb_green");
            Area("Bridge Pit", new Vector2(172f, -4f), new Vector2(12f, 2f), "Dead Hurt");

            SpringPowerButton spring = SpringButton(186f);
            BoxFactory(new Vector2(182f, 8f), smoke, null, PowerWire("Wire", spring.gameObject, new Vector2(-4f, 20f))).box = TntBox(Vector2.zero, explosion, true);
            GameObject trash = Object("TNT Box Trash Area", null, new Vector2(181.2f, 4f), new Vector2(2.5f, 2f));   // sized by its scale
            Sprite(trash, "tnt_box_trash_area");
            trash.AddComponent<TntBoxTrashArea>();
            BoxFactory(new Vector2(186.837f, 8f), smoke, spring, null).box = WoodenBox(Vector2.zero, true);   // its box drops onto the button

            GameObject gate = Object("Rover Respawn", null, new Vector2(205f, 0.822f), Vector2.one);
            Sprite(gate, "rover_respawn_gate");
            GameObject flash = Part("Flash", gate, new Vector2(0f, 0.7f), 1f);
            Sized(flash, "rover_respawn_flash", new Vector2(3f, 3f));
            flash.AddComponent<Animator>()
                .AddEvent("Entry", 0.1f, "PlayTransformSound", 1f)
                .AddEvent("Entry", 0.5f, "PlayBangSound", 1f)
                .AddEvent("Entry", 0.5f, "Respawn", 1f)
                .AddEvent("Entry", 0.6f, "StopAnimationOnRespawn", 1f);
            var respawn = flash.AddComponent<RoverRespawn>();
            respawn.rover = Rover(Vector2.zero, explosion, true);
            respawn.lookLeft = true;

            GameObject sign = Object("Surprize Sign", null, new Vector2(222f, 1.5f), Vector2.one);
            Sprite(sign, "surprize_sign");
            Collider(sign, new Vector2(2f, 3f), true);
            GameObject board = Object("Board Front", sign, new Vector2(0f, 2.5f), new Vector2(2f, 1f));
            Sprite(board, "surprize_sign_board");
            Collider(board, Vector2.one, false);
            board.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            board.AddComponent<HingeJoint2D>().enabled = false;
            sign.AddComponent<SurprizeSign>();

            GameObject zoomArea = Object("Camera Zoom Area", null, new Vector2(232f, 4f), new Vector2(4f, 8f));   // sized by its scale
            Sprite(zoomArea, "camera_zoom_area");
            zoomArea.AddComponent<CameraZoomArea>().zoom = Zoom.MAX;
        }

        // ---- pickups and hazards ----

        static void Thunder(Vector2 position)
        {
            GameObject item = Object("Thunder Item", null, position, Vector2.one);
            Sprite(item, "thunder");
            item.AddComponent<Animator>().AddEvent("collected", 0.5f, "DestroySelf");
            var circle = item.AddComponent<CircleCollider2D>();
            circle.radius = 0.4f;
            circle.isTrigger = true;
            item.AddComponent<ThunderItem>();
        }

        static void Key(DoorKeyColor color, Vector2 position)
        {
            GameObject key = Object("Door Key (" + color + ")", null, position, Vector2.one);
            Collider(key, Vector2.one, true);
            key.AddComponent<DoorKey>().keyColor = color;
            Sprite(Part("Key", key, Vector2.zero, 1f), "door_key");
            foreach (string glow in new[] { "Glow Top", "Glow Bottom", "Glow Left", "Glow Right" })
                Sprite(Part(glow, key, Vector2.zero, 1f), "door_key_glow");
        }

        /// <summary>A trigger area with a tag the player reacts to.</summary>
        static void Area(string name, Vector2 center, Vector2 size, string tag)
        {
            GameObject area = Object(name, null, center, size);
            area.tag = tag;
            Sprite(area, name.ToLowerInvariant().Replace(' ', '_'));
            Collider(area, Vector2.one, true);
        }

        /// <summary>A door of two gates (3 units high each, on "Colliders", tagged "Door") at x on the floor.</summary>
        static GameObject Door(string name, float x)
        {
            GameObject door = Object(name, null, new Vector2(x, 0f), Vector2.one);
            foreach (var gate in new[] { ("Gate Bottom", 1.5f), ("Gate Top", 4.5f) })
            {
                GameObject g = Solid(gate.Item1, door, new Vector2(0f, gate.Item2), new Vector2(1f, 3f), "door_gate");
                g.tag = "Door";
            }
            return door;
        }

        /// <summary>A button on the floor powering the wires among its children.</summary>
        static GameObject PowerSource(string name, float x, string sprite)
        {
            GameObject button = Object(name, null, new Vector2(x, 0.15f), new Vector2(1f, 0.3f));
            Sprite(button, sprite);
            Collider(button, Vector2.one, true);
            button.AddComponent<ElectricSource>();
            return button;
        }

        /// <summary>A power button: walk onto it to switch it on, again to switch it off.</summary>
        static GameObject PowerButton(float x)
        {
            GameObject button = PowerSource("Power Button", x, "power_button_off");
            var power = button.AddComponent<TouchablePowerButton>();
            power.statePowerOffSprite = Sprite("power_button_off");
            power.statePowerOnSprite = Sprite("power_button_on");
            return button;
        }

        static Wire PowerWire(string name, GameObject parent, Vector2 local)
        {
            GameObject wireObject = Part(name, parent, local, 1f);
            Sprite(wireObject, "wire_off");
            var wire = wireObject.AddComponent<Wire>();
            wire.powerOffStateSprite = Sprite("wire_off");
            wire.powerOnStateSprite = Sprite("wire_on");
            return wire;
        }

        // ---- boxes ----

        /// <summary>A 1.5-unit box with a dynamic body (sprite 1x1 scaled).</summary>
        static GameObject Crate(string name, Vector2 center, string sprite, bool asset)
        {
            GameObject box = Object(name, null, center, new Vector2(1.5f, 1.5f), asset);
            Sprite(box, sprite);
            Collider(box, Vector2.one, false);
            box.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            return box;
        }

        static GameObject TntBox(Vector2 center, GameObject explosion, bool asset = false)
        {
            GameObject tnt = Crate("TNT Box", center, "tnt_box", asset);
            tnt.tag = "TNT Box";
            tnt.layer = explodable;
            var dynamite = tnt.AddComponent<BreakableEntity>();
            dynamite.explosion = explosion;
            dynamite.explosionAffectsPlayer = true;
            dynamite.explosionAffectsBoxes = true;
            dynamite.dynamiteBox = true;
            tnt.AddComponent<DynamiteBox>();
            return tnt;
        }

        static GameObject WoodenBox(Vector2 center, bool asset = false)
        {
            GameObject box = Crate("Wooden Box", center, "wooden_box", asset);
            box.tag = "Box";
            box.layer = colliders;
            box.AddComponent<Box>();
            GameObject parts = Part("Box Parts", box, Vector2.zero, 1f);
            parts.AddComponent<BoxParts>();
            parts.SetActive(false);
            int n = 1;
            foreach (var p in new[] { new Vector2(-0.25f, -0.25f), new Vector2(0.25f, -0.25f), new Vector2(-0.25f, 0.25f), new Vector2(0.25f, 0.25f) })
                Sprite(Part("Part " + n++, parts, p, 0.5f), "wooden_box_part");
            return box;
        }

        static GameObject ExplosionPrefab()
        {
            GameObject explosion = Host.Prefab("Explosion");
            Sprite(explosion, "explosion");
            explosion.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var blast = explosion.AddComponent<CircleCollider2D>();
            blast.isTrigger = true;
            blast.radius = 2f;
            explosion.AddComponent<Explosion>();
            return explosion;
        }

        /// <summary>A field reaching `size.y` down from its top centre, powered by the wire; its waves are a 1-unit high sprite.</summary>
        static void MagneticField(Vector2 top, Vector2 size, Wire wire)
        {
            GameObject field = Object(Objects.MagneticField.Name, null, top, Vector2.one);
            field.layer = LayerMask.NameToLayer("Magnetic Field");
            Collider(field, size, true).offset = new Vector2(0f, -size.y / 2f);
            var magnet = field.AddComponent<MagneticField>();
            magnet.wire = wire;
            GameObject wave = Object("Wave", null, Vector2.zero, Vector2.one, true);
            Sized(wave, "magnetic_field_wave", new Vector2(size.x, 1f));
            magnet.wave = wave.GetComponent<SpriteRenderer>();
        }

        /// <summary>A bridge over the gap right of x: its wheel at the edge, its platform drawn back to the left; returns its wire.</summary>
        static Wire MetalBridge(float x)
        {
            GameObject bridge = Object("Metal Bridge", null, new Vector2(x, 0f), Vector2.one);
            Sprite(Part(Objects.MetalBridge.Wheel, bridge, new Vector2(0f, -0.5f), 1f), "bridge_wheel");
            Solid(Objects.MetalBridge.Platform, bridge, new Vector2(-6.5f, -0.25f), new Vector2(13f, 0.5f), "bridge_platform");
            return bridge.AddComponent<MetalBridge>().wire = PowerWire("Wire", bridge, new Vector2(-2f, 3f));
        }

        /// <summary>A spring power button: on while the player stands on it.</summary>
        static SpringPowerButton SpringButton(float x)
        {
            var spring = PowerSource("Spring Power Button", x, "spring_button_0").AddComponent<SpringPowerButton>();
            spring.sprite0 = Sprite("spring_button_0");
            spring.sprite1 = Sprite("spring_button_1");
            spring.sprite2 = Sprite("spring_button_2");
            spring.sprite3 = Sprite("spring_button_3");
            return spring;
        }

        /// <summary>
        /// A box factory up in the air: its box is made resting on the two ladles (the left one holds the box's
        /// left edge, the right one its right edge) and falls between them when they open.
        /// </summary>
        static BoxFactory BoxFactory(Vector2 position, GameObject smoke, SpringPowerButton button, Wire wire)
        {
            GameObject factory = Object("Box Factory", null, position, Vector2.one);
            Sprite(factory, "box_factory");
            foreach (var ladle in new[] { ("Left Ladle", -0.77f, -0.68f), ("Right Ladle", 0.826f, -0.996f) })
            {
                GameObject part = Part(ladle.Item1, factory, new Vector2(ladle.Item2, -1.764f), 1f);
                part.layer = colliders;
                Sprite(part, "box_factory_ladle");
                Collider(part, new Vector2(0.6f, 0.2f), false).offset = new Vector2(ladle.Item3, 0f);
            }
            foreach (var side in new[] { ("Left", -1f), ("Right", 1f) })   // a mirrored generator blows to the left
                Object(side.Item1 + " Smoke Generator", factory, new Vector2(side.Item2 * 1.5f, -1f), new Vector2(side.Item2, 1f))
                    .AddComponent<LollySmokeGenerator>().smokeCloud = smoke;
            Sprite(Part("Bulb", factory, new Vector2(0f, 0.8f), 0.3f), "box_factory_bulb");
            var script = factory.AddComponent<BoxFactory>();
            script.button = button;
            script.wire = wire;
            return script;
        }

        // ---- rope ----

        /// <summary>A vertical rope hanging `length` down from `top`: a top and a bottom half, each with its parts.</summary>
        static Rope Rope(Vector2 top, float length)
        {
            GameObject root = Object("Rope", null, top, Vector2.one);
            root.layer = rope;
            float half = length / 2f;
            GameObject upper = Part("Top", root, Vector2.zero, 1f);
            Sprite(Part("Hang", upper, Vector2.zero, 1f), "rope_hang");
            RopeSprite(Part("Rope", upper, new Vector2(0f, -half / 2f), 1f), half);
            Sprite(Part("Cut", upper, new Vector2(0f, -half), 1f), "rope_cut").enabled = false;
            GameObject lower = Part("Bottom", root, Vector2.zero, 1f);
            Sprite(Part("Cut", lower, new Vector2(0f, -half), 1f), "rope_cut").enabled = false;
            RopeSprite(Part("Rope", lower, new Vector2(0f, -half * 1.5f), 1f), half);
            Sprite(Part("Hang", lower, new Vector2(0f, -length), 1f), "rope_hang");
            Sprite(Part("Clip", lower, new Vector2(-0.8f, -5.25f), 1f), "rope_clip");
            return root.AddComponent<Rope>();
        }

        static void RopeSprite(GameObject part, float length)
        {
            SpriteRenderer sprite = Sprite(part, "rope");
            sprite.drawMode = SpriteDrawMode.Tiled;
            sprite.size = new Vector2(0.1f, length);
        }

        // ---- enemies ----

        static void LollySmall(Vector2 feet, GameObject lollyBig)
        {
            GameObject lolly = Object("Lolly Small", null, feet, Vector2.one);
            lolly.layer = mob;
            lolly.tag = "Mob";
            Sized(lolly, "lolly_small", new Vector2(1.5f, 2.5f));
            lolly.AddComponent<Animator>();
            var body = Collider(lolly, new Vector2(1.5f, 2.5f), false);
            body.offset = new Vector2(0f, 1.25f);
            lolly.AddComponent<LollySmall>();
            Sprite(Part(Objects.LollySmall.BalloonName, lolly, new Vector2(0f, 3.2f), 1f), "lolly_balloon");
            Sprite(Part(Objects.LollySmall.GreenBulb, lolly, new Vector2(0f, 2f), 0.2f), "bulb_green");
            Sprite(Part(Objects.LollySmall.RedBulb, lolly, new Vector2(0f, 2f), 0.2f), "bulb_red");
            GameObject flash = Part(Objects.LollySmall.TransformFlash, lolly, new Vector2(0f, 1.25f), 1f);
            Sprite(flash, "lolly_transform_flash");
            flash.AddComponent<Animator>()
                .AddEvent("Entry", 0f, "PlayTransformSound")
                .AddEvent("Entry", 0.5f, "PlayBangSound")
                .AddEvent("Entry", 0.5f, "HideParentRobot")
                .AddEvent("Entry", 0.6f, "InstantiateChildRobot")
                .AddEvent("Entry", 0.6f, "DestroyParentRobot");
            var transformation = flash.AddComponent<LollyTransformation>();
            transformation.parentRobotParts = new[] { lolly };
            transformation.childRobot = lollyBig;
            transformation.yOffset = -1.25f;
            flash.SetActive(false);
        }

        static GameObject LollyBig(Vector2 feet, GameObject smoke, bool asset)
        {
            GameObject lolly = Object("Lolly Big", null, feet, Vector2.one, asset);
            lolly.layer = mob;
            lolly.tag = "Mob";
            Sized(lolly, "lolly_big", new Vector2(2f, 3f));
            lolly.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            Collider(lolly, new Vector2(2f, 3f), false).offset = new Vector2(0f, 1.5f);
            lolly.AddComponent<MetalObject>();
            var animator = lolly.AddComponent<Animator>();
            foreach (var walk in new[] { ("walkingLeft", "StepLeft"), ("walkingRight", "StepRight") })
                animator.AddEvent(walk.Item1, 0.15f, walk.Item2, 0.15f).AddEvent(walk.Item1, 0.15f, "PlayStepSound", 0.3f);
            foreach (var attack in new[] { ("attackLeft", "PlayAttackSideSound"), ("attackRight", "PlayAttackSideSound"), ("attackCenter", "PlayAttackCenterSound") })
                animator.AddEvent(attack.Item1, 0.3f, attack.Item2, 0.8f).AddEvent(attack.Item1, 0.4f, "DoSmallEarthquake", 0.8f);
            lolly.AddComponent<LollyBig>();
            Sprite(Part(Objects.LollyBig.GreenBulb, lolly, new Vector2(0f, 2.6f), 0.2f), "bulb_green");
            Sprite(Part(Objects.LollyBig.RedBulb, lolly, new Vector2(0f, 2.6f), 0.2f), "bulb_red");
            foreach (var side in new[] { ("Left", -1f), ("Right", 1f) })
            {
                Check(side.Item1 + "GroundCheck", lolly, new Vector2(side.Item2 * 1.2f, -0.1f), new Vector2(0.3f, 0.3f), true, false, false);
                Check(side.Item1 + "WallCheck", lolly, new Vector2(side.Item2 * 1.2f, 1.5f), new Vector2(0.3f, 2.4f), true, true, true);
                Check(side.Item1 + "PlayerCheck", lolly, new Vector2(side.Item2 * 2f, 1.5f), new Vector2(1.6f, 3f), false, false, true);
                GameObject arm = Object(side.Item1 + "ArmHurt", lolly, new Vector2(side.Item2 * 1.3f, 1.6f), Vector2.one);
                arm.tag = "Single Hurt";
                Collider(arm, new Vector2(0.6f, 0.8f), true);
                arm.AddComponent<LollyHurt>();
            }
            Part("Smoke Generator", lolly, new Vector2(0f, 3f), 1f).AddComponent<LollySmokeGenerator>().smokeCloud = smoke;
            return lolly;
        }

        static GameObject Rover(Vector2 feet, GameObject explosion, bool asset = false)
        {
            GameObject root = Object("Rover", null, feet, new Vector2(-1f, 1f), asset);   // facing left
            Sprite(root, "rover_turn").enabled = false;
            root.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            root.AddComponent<RoverDestroyer>();
            Check("Wall Check", root, new Vector2(1.3f, 1.5f), new Vector2(0.3f, 2f), true, true, false);
            Check("Ground Check", root, new Vector2(1.3f, -0.1f), new Vector2(0.3f, 0.3f), true, false, false);

            GameObject legs = Part(Objects.Rover.Legs, root, Vector2.zero, 1f);
            legs.layer = mob;
            legs.tag = "Mob";
            Sized(legs, "rover_legs", new Vector2(2f, 3f));
            Collider(legs, new Vector2(2f, 3f), false).offset = new Vector2(0f, 1.5f);
            legs.AddComponent<Animator>()
                .AddEvent(Objects.Rover.Animation.WalkState, 0.125f, "DoStep", 0.25f)
                .AddEvent(Objects.Rover.Animation.WalkState, 0.125f, "PlayStepSoundLeft", 0.5f)
                .AddEvent(Objects.Rover.Animation.WalkState, 0.375f, "PlayStepSoundRight", 0.5f)
                .AddEvent(Objects.Rover.Animation.StompState, 0.4f, "DoSmallEarthquake")
                .AddEvent(Objects.Rover.Animation.StompState, 0.45f, "FirePlasma");
            var entity = legs.AddComponent<BreakableEntity>();
            entity.health = 5;
            entity.explosion = explosion;
            legs.AddComponent<Rover>().plasma = PlasmaPrefab();

            GameObject body = Part(Objects.Rover.Body, legs, new Vector2(0f, 2.2f), 1f);
            Sprite(body, "rover_body");
            Sprite(Part(Objects.Rover.LeftBulb, body, new Vector2(-0.3f, 0.3f), 0.2f), "rover_bulb");
            Sprite(Part(Objects.Rover.RighBulb, body, new Vector2(0.3f, 0.3f), 0.2f), "rover_bulb");
            GameObject hand = Part(Objects.Rover.HandRight, body, new Vector2(0.3f, 0f), 1f);
            Sprite(hand, "rover_hand");
            GameObject blaster = Part(Objects.Rover.Blaster, hand, new Vector2(0.6f, 0f), 1f);
            Sprite(blaster, "rover_blaster");
            Sprite(Part(Objects.Rover.Pump, blaster, new Vector2(0.2f, 0f), 1f), "rover_pump");

            GameObject rayObject = Part(Objects.Rover.LaserRay, blaster, new Vector2(0.5f, 0f), 1f);
            var ray = rayObject.AddComponent<LaserRay>();
            ray.smokeCloud = Host.Prefab("Laser Drain Smoke");
            Sprite(ray.smokeCloud, "laser_smoke");
            ray.smokeCloud.AddComponent<LaserDrainSmoke>();
            ray.sourceSprite1 = ray.sourceSprite2 = Sprite("rover_laser_source");
            ray.beamSprite1 = ray.beamSprite2 = Sprite("rover_laser_beam");
            ray.drainSprite1 = ray.drainSprite2 = Sprite("rover_laser_drain");
            GameObject source = Part(Objects.Rover.LaserSource, rayObject, Vector2.zero, 1f);
            Sprite(source, "rover_laser_source");
            source.SetActive(false);
            GameObject beam = Part("Beam", rayObject, Vector2.zero, 1f);
            Sprite(beam, "rover_laser_beam");
            Sprite(Part("Drain", beam, new Vector2(1.2f, 0f), 1f), "rover_laser_drain");
            beam.SetActive(false);
            GameObject prepare = Part(Objects.Rover.LaserPrepare, rayObject, Vector2.zero, 1f);
            Sprite(prepare, "rover_laser_prepare");
            prepare.AddComponent<Animator>().AddEvent("Entry", 0.8f, "OnComplete");
            prepare.AddComponent<LaserPrepare>().ray = ray;
            prepare.SetActive(false);
            return root;
        }

        static GameObject PlasmaPrefab()
        {
            GameObject plasma = Host.Prefab("Rover Plasma");
            Sprite(plasma, "rover_plasma");
            plasma.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var circle = plasma.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 0.4f;
            circle.offset = new Vector2(0f, 0.6f);
            var script = plasma.AddComponent<RoverPlasma>();
            script.plasmaSprite0 = script.plasmaSprite1 = Sprite("rover_plasma");
            Check(Objects.Rover.Plasma.WallCheck, plasma, new Vector2(0.5f, 0.6f), new Vector2(0.2f, 0.6f), true, false, false);
            Check(Objects.Rover.Plasma.GroundCheck, plasma, new Vector2(0.5f, -0.1f), new Vector2(0.3f, 0.3f), true, false, false);
            return plasma;
        }

        static void Turret(Vector2 center, GameObject explosion)
        {
            GameObject turret = Object("Turret", null, center, new Vector2(1.5f, 1.5f));   // scale x > 0: fires left
            turret.layer = mob;
            turret.tag = "Mob";
            Sprite(turret, "turret");
            Collider(turret, Vector2.one, false);
            var entity = turret.AddComponent<BreakableEntity>();
            entity.health = 3;
            entity.explosion = explosion;
            Sprite(Part("Pump", turret, new Vector2(-0.45f, 0.15f), 0.3f), "turret_pump");

            GameObject laser = Host.Prefab("Mob Laser");
            laser.tag = "Mob Laser";
            Sprite(laser, "mob_laser");
            Collider(laser, new Vector2(0.5f, 0.15f), false);
            GameObject bang = Host.Prefab("Mob Laser Bang");
            Sprite(bang, "laser_bang");
            bang.AddComponent<LaserBang>();
            laser.AddComponent<MobLaser>().laserBang = bang;
            turret.AddComponent<TurretShot>().laser = laser;

            GameObject bar = Part("Health Bar", turret, new Vector2(0f, 0.8f), 0.5f);
            Sprite(bar, "health_bar");
            Sprite(Part("Indicator", bar, Vector2.zero, 1f), "health_bar_indicator");
            bar.AddComponent<MobHealthIndicator>().entity = entity;
        }

        // ---- helpers ----

        /// <summary>An object at a local position and scale; a child of a prefab is part of that prefab (asset: a prefab itself).</summary>
        static GameObject Object(string name, GameObject parent, Vector2 local, Vector2 scale, bool asset = false)
        {
            asset |= parent != null && !parent.scene.IsValid();
            GameObject go = asset ? Host.Prefab(name, parent?.transform) : new GameObject(name);
            if (parent != null && !asset) go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = local;
            go.transform.localScale = new Vector3(scale.x, scale.y, 1f);
            go.layer = parent != null ? parent.layer : 0;
            return go;
        }

        static GameObject Part(string name, GameObject parent, Vector2 local, float scale)
        {
            return Object(name, parent, local, new Vector2(scale, scale));
        }

        static SpriteRenderer Sprite(GameObject go, string sprite)
        {
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = Sprite(sprite);
            return renderer;
        }

        /// <summary>A sprite drawn at a given size (in local units) without scaling the object.</summary>
        static void Sized(GameObject go, string sprite, Vector2 size)
        {
            SpriteRenderer renderer = Sprite(go, sprite);
            renderer.drawMode = SpriteDrawMode.Sliced;
            renderer.size = size;
        }

        static BoxCollider2D Collider(GameObject go, Vector2 size, bool trigger)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>A static box on "Colliders" (no body): a 1x1 sprite and collider, scaled to size.</summary>
        static GameObject Solid(string name, GameObject parent, Vector2 center, Vector2 size, string sprite)
        {
            GameObject go = Object(name, parent, center, size);
            go.layer = colliders;
            Sprite(go, sprite);
            Collider(go, Vector2.one, false);
            return go;
        }

        /// <summary>A TriggerCheck sensor box.</summary>
        static void Check(string name, GameObject parent, Vector2 local, Vector2 size, bool colliderLayer, bool explodableLayer, bool playerLayer)
        {
            GameObject go = Object(name, parent, local, Vector2.one);
            Collider(go, size, true);
            var check = go.AddComponent<TriggerCheck>();
            check.checkCollidersLayer = colliderLayer;
            check.checkExplodableLayer = explodableLayer;
            check.checkPlayerLayer = playerLayer;
        }
    }
}
