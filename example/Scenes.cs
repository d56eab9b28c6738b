// The host's part that Unity's editor holds: the shared assets and prefabs and the four scenes,
// built in C# with plain values and blank art (shared/SCENES.md). Tests build through it too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Scenes
{
    // Registers Menu, Opening, Game and Death in build order, sharing one set of assets.
    public static Assets Register()
    {
        // One Assets instance is captured by the Menu and Game builders, so every load of either
        // scene reuses the same tiles, clips and prefabs; Opening and Death need none.
        Assets a = Host.Prefab(() => new Assets());
        Host.AddScene("Menu", () => BuildMenu(a));
        Host.AddScene("Opening", BuildOpening);
        Host.AddScene("Game", () => BuildGame(a));
        Host.AddScene("Death", BuildDeath);
        return a;
    }

    // Sets a serialized field, private or not, the way Unity's loader does.
    public static void Set(object target, string field, object value)
    {
        // DeclaredOnly together with the walk up BaseType finds private fields declared in a base
        // class, which a lookup on the derived type alone would miss; the most derived declaration
        // wins. An auto-property is reached through its <name>k__BackingField field.
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, all) ?? t.GetField("<" + field + ">k__BackingField", all);
            if (f != null) { f.SetValue(target, value); return; }
        }
        // No type in the chain has the field; the error names the runtime type, not the base
        // classes that were searched.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static GameObject Child(GameObject parent, string name, float x, float y, params Type[] types)
    {
        // The parent is set before localPosition, so x and y are relative to the parent; with a
        // null parent the object is a root at (x, y). Scale is reset to one after parenting.
        GameObject g = new GameObject(name, types);
        if (parent != null) g.transform.SetParent(parent.transform);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.transform.localScale = Vector3.one;
        return g;
    }

    /// <summary>
    /// Returns the same object, so a tag can be set inside a build expression.
    /// </summary>
    static GameObject Tagged(GameObject g, string tag) { g.tag = tag; return g; }

    static void BuildMenu(Assets a)
    {
        AddSoundManager(a);
        AddCursor(a);
        GameObject canvas = Child(null, "Canvas", 0, 0, typeof(RectTransform));
        // The menu screen and the options panel are siblings under one canvas; the options script
        // gets its three controls wired here instead of looking them up.
        Child(canvas, "Menu", 0, 0, typeof(RectTransform), typeof(MenuNav));
        GameObject options = Child(canvas, "Options", 0, 0, typeof(RectTransform), typeof(OptionsMenu));
        OptionsMenu menu = options.GetComponent<OptionsMenu>();
        menu.dropdown = Child(options, "Resolution", 0, 0, typeof(RectTransform), typeof(Dropdown)).GetComponent<Dropdown>();
        menu.toggle = Child(options, "FullScreen", 0, 0, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
        menu.slider = Child(options, "Volume", 0, 0, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
        // Names with a space are why Program's click command joins words; each option carries its
        // own cursor texture.
        Child(canvas, "Cursor 1", 0, 0, typeof(RectTransform), typeof(CursorOption)).GetComponent<CursorOption>().cursorTexture = a.cursor1;
        Child(canvas, "Cursor 2", 0, 0, typeof(RectTransform), typeof(CursorOption)).GetComponent<CursorOption>().cursorTexture = a.cursor2;
    }

    static void BuildOpening()
    {
        GameObject canvas = Child(null, "Canvas", 0, 0, typeof(RectTransform));
        Opening opening = Child(canvas, "Scrawl", 0, 0, typeof(Text), typeof(Opening)).GetComponent<Opening>();
        opening.newTextTime = 2;
        opening.letterSpeed = 30;
    }

    static void BuildDeath()
    {
        GameObject canvas = Child(null, "Canvas", 0, 0, typeof(RectTransform));
        GameObject respawn = Child(canvas, "Respawn", 0, 0, typeof(RectTransform), typeof(RespawnNav));
        Child(respawn, "Panel", 0, 0, typeof(Image)).GetComponent<Image>().color = Color.black;
    }

    static void AddSoundManager(Assets a)
    {
        SoundManager sound = Child(null, "SoundManager", 0, 0, typeof(SoundManager)).GetComponent<SoundManager>();
        // One entry per SoundManager.Sound value, each with its clip from Assets and a volume of
        // 1, so no sound lacks a clip.
        sound.soundArray = a.clips.Select(c => new SoundManager.SoundAudioClip { sound = c.Key, clip = c.Value, indVolume = 1 }).ToArray();
        sound.volume = 1;
    }

    /// <summary>
    /// Set reaches cursorTexture whether or not it is public; each scene that adds a cursor starts
    /// with cursor1.
    /// </summary>
    static void AddCursor(Assets a) => Set(Child(null, "Cursor", 0, 0, typeof(CursorScript)).GetComponent<CursorScript>(), "cursorTexture", a.cursor1);

    static void BuildGame(Assets a)
    {
        // Tagged LevelInfo, which makes it reachable through FindGameObjectWithTag; the tuning
        // numbers below are plain values in the scene, as the editor would store them.
        LevelInfo level = Tagged(Child(null, "LevelInfo", 0, 0, typeof(LevelInfo)), "LevelInfo").GetComponent<LevelInfo>();
        level.font = a.font;
        level.floorTile = a.floor;
        level.wallTile = a.wallU;
        level.minimapTile = a.minimap;
        level.exitTile = a.stairs;
        level.exitMinimapTile = a.stairsMinimap;
        level.enemyPrefabs = a.enemies;
        level.barrelSpawnFactor = 0.2f;
        level.explBarrelSpawnFactor = 0.1f;
        level.enemySpawnFactor = 0.4f;
        level.enemySpread = 0.3f;
        level.enemyFireRate = 1;
        level.bulletSpeed = 12;
        level.enemyBulletSpeed = 7;
        level.enemySight = 7;
        level.maxHealth = 6;
        level.maxForceBar = 100;
        level.enemySpeed = 120;
        level.playerSpeed = 300;
        level.playerFireRate = 4;
        level.playerReloadSpeed = 1;
        level.maxRooms = 4;
        level.bossFloor = 3;

        GameObject grid = Child(null, "Grid", 0, 0);
        RoomTemplates rooms = Tagged(Child(null, "Rooms", 0, 0, typeof(RoomTemplates)), "Rooms").GetComponent<RoomTemplates>();
        // The ten tile fields are set by name through Set, which reaches them whether or not they
        // are public; a misspelt name throws MissingFieldException while the scene is being built.
        foreach (var (field, tile) in new[] { ("wallTileL", a.wallL), ("wallTileR", a.wallR), ("wallTileU", a.wallU), ("wallTileD", a.wallD),
            ("wallTileUR", a.wallUR), ("wallTileUL", a.wallUL), ("wallTileDL", a.wallDL), ("wallTileDR", a.wallDR), ("floorTile", a.floor), ("minimapTile", a.minimap) })
            Set(rooms, field, tile);
        // Every direction offers the same single room prefab, and the boss list holds the one
        // closed room.
        rooms.starting = rooms.left = rooms.right = rooms.up = rooms.down = new[] { a.room };
        rooms.boss = new[] { a.bossRoom };
        rooms.grid = grid;
        rooms.corridors = new List<GameObject>();
        Child(null, "Pathfinding", 0, 0, typeof(Pathfinding));
        // Pools of 30 player bullets and 60 enemy bullets, keyed by the tags the bullet prefabs
        // carry.
        Child(null, "BulletPool", 0, 0, typeof(BulletPool)).GetComponent<BulletPool>().pools = new List<BulletPool.Pool> {
            new BulletPool.Pool { tag = "PlayerBullet", prefab = a.playerBullet, size = 30 },
            new BulletPool.Pool { tag = "EnemyBullet", prefab = a.enemyBullet, size = 60 } };
        // Game has its own sound manager and cursor, built exactly as in Menu.
        AddSoundManager(a);
        AddCursor(a);

        GameObject canvas = Child(null, "Canvas", 0, 0, typeof(RectTransform));
        GameObject pause = Child(canvas, "PauseMenu", 0, 0, typeof(RectTransform), typeof(MenuNav));
        // The pause menu exists from the start but is inactive, so dump skips it until it is
        // shown.
        pause.SetActive(false);
        GameObject forceBar = Child(canvas, "ForceBar", 0, 0, typeof(RectTransform), typeof(ForceBar));
        ((RectTransform)forceBar.transform).sizeDelta = new Vector2(200, 20);
        Child(forceBar, "Bar", 0, 0, typeof(Image));
        Child(forceBar, "Fill", 0, 0, typeof(Image));
        HealthBar health = Child(canvas, "HealthBar", 0, 0, typeof(RectTransform), typeof(HealthBar)).GetComponent<HealthBar>();
        health.fullHeart = a.fullHeart;
        health.halfHeart = a.halfHeart;
        health.emptyHeart = a.emptyHeart;
        GameObject blaster = Child(canvas, "Blaster", 0, 0, typeof(RectTransform), typeof(WeaponUI));
        Child(blaster, "Ammo", 0, 0, typeof(Text));
        Child(canvas, "Status", 0, 0, typeof(Text), typeof(StatusBar));
        GameObject abilities = Child(canvas, "Abilities", 0, 0, typeof(RectTransform));
        // Four icons named "Ability 1" to "Ability 4", each with an Animator; their parent is
        // handed to Abilities as abilityIcons below.
        for (int i = 1; i <= 4; i++) Child(abilities, "Ability " + i, 0, 0, typeof(RectTransform), typeof(Animator));
        GameObject fade = Child(canvas, "FadeScreen", 0, 0, typeof(Image), typeof(FadeScreen));
        fade.GetComponent<Image>().color = Color.black;

        Camera cam = Tagged(Child(null, "Main Camera", 0, 0, typeof(Camera)), "MainCamera").GetComponent<Camera>();
        // z = -10 keeps the camera in front of the plane z = 0; with orthographicSize 6 the view
        // is 12 units high.
        cam.transform.position = new Vector3(0, 0, -10);
        cam.orthographicSize = 6;

        // The player is built in the scene rather than taken from Assets; its collider radius is
        // 0.3.
        GameObject hero = Tagged(Child(null, "hero1", 0, 0, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer),
            typeof(Animator), typeof(PlayerController), typeof(Shooting), typeof(Abilities)), "Player");
        hero.GetComponent<CircleCollider2D>().radius = 0.3f;
        // The fire point sits 0.5 above the hero and the reload bar 0.8 above; the reload bar is
        // inactive at the start.
        GameObject fire = Child(hero, "FireObject", 0, 0.5f);
        Child(fire, "Weapon", 0, 0, typeof(Animator));
        GameObject reload = Child(hero, "Reload Bar", 0, 0.8f, typeof(SpriteRenderer));
        Child(reload, "Bar", 0, 0, typeof(SpriteRenderer));
        reload.SetActive(false);
        hero.GetComponent<PlayerController>().cam = cam;
        Shooting shooting = hero.GetComponent<Shooting>();
        shooting.firePoint = fire.transform;
        Set(shooting, "blasterEffectPrefab", a.muzzle);
        // Shooting's fields get the muzzle prefab and the Blaster UI object made above.
        Set(shooting, "currWeapon", blaster);
        Abilities powers = hero.GetComponent<Abilities>();
        powers.cam = cam;
        powers.forceStrength = 300;
        // Each ability effect is a bare prefab from Assets, set by name through Set.
        Set(powers, "blinkEffectPrefab", a.blink);
        Set(powers, "echoEffectPrefab", a.echo);
        Set(powers, "reEchoEffectPrefab", a.reEcho);
        Set(powers, "reverseBlinkEffectPrefab", a.reverseBlink);
        Set(powers, "abilityIcons", abilities);

        CameraTarget target = Child(null, "CameraPos", 0, 0, typeof(CameraTarget)).GetComponent<CameraTarget>();
        target.cam = cam;
        target.player = hero.transform;
        // The virtual camera follows CameraPos, not the hero; CameraTarget is given the camera,
        // the hero and a threshold of 3.
        target.threshold = 3;
        Child(null, "CM vcam1", 0, 0, typeof(CinemachineVirtualCamera), typeof(ScreenShake)).GetComponent<CinemachineVirtualCamera>().Follow = target.transform;
        Child(null, "Minimap Camera", 0, 0, typeof(Camera), typeof(Minimap)).GetComponent<Minimap>().player = hero.transform;
        // A single Orb at (4, 4) with a collider of radius 0.25.
        Child(null, "Orb", 4, 4, typeof(CircleCollider2D), typeof(Orb)).GetComponent<CircleCollider2D>().radius = 0.25f;
    }

    // What Unity's project folder would hold, made once; everything here is a prefab or an asset.
    public class Assets
    {
        public readonly Font font = new Font("font");
        public readonly Texture2D cursor1 = Texture("cursor1"), cursor2 = Texture("cursor2");
        public readonly Tile floor = MakeTile("floor"), wallL = MakeTile("wall_L", true), wallR = MakeTile("wall_R", true), wallU = MakeTile("wall_U", true),
            wallD = MakeTile("wall_D", true), wallUL = MakeTile("wall_UL", true), wallUR = MakeTile("wall_UR", true), wallDL = MakeTile("wall_DL", true),
            wallDR = MakeTile("wall_DR", true), minimap = MakeTile("minimap"), stairs = MakeTile("stairs"), stairsMinimap = MakeTile("stairs_minimap");
        /// <summary>
        /// Every Sound gets a one-channel 44100 Hz clip. dungeonMusic has 60 × 44100 samples, so it
        /// lasts 60 s; every other clip has 22050 samples and lasts 0.5 s.
        /// </summary>
        public readonly Dictionary<SoundManager.Sound, AudioClip> clips = Enum.GetValues<SoundManager.Sound>().ToDictionary(s => s,
            s => AudioClip.Create(s.ToString(), s == SoundManager.Sound.dungeonMusic ? 60 * 44100 : 22050, 1, 44100, false));
        public readonly GameObject hit = Bare("HitEffect"), muzzle = Bare("MuzzleEffect"), alert = Bare("AlertEffect"), blink = Bare("BlinkEffect"),
            reverseBlink = Bare("ReverseBlinkEffect"), echo = Bare("EchoEffect"), reEcho = Bare("ReEchoEffect"), explosion = Bare("Explosion");
        public readonly GameObject fullHeart = Heart("FullHeart"), halfHeart = Heart("HalfHeart"), emptyHeart = Heart("EmptyHeart");
        public readonly GameObject playerBullet, enemyBullet, barrel, explBarrel, room, bossRoom;
        public readonly GameObject[] enemies;

        /// <summary>
        /// Runs after all the field initializers above, so hit, muzzle, alert, explosion, stairs
        /// and the tiles already exist. barrel and explBarrel must be made before Room, which hands
        /// them to BattleGround.
        /// </summary>
        public Assets()
        {
            playerBullet = Bullet("PlayerBullet", "Projectile");
            enemyBullet = Bullet("EnemyBullet", "EnemyProjectile");
            barrel = Barrel(true);
            explBarrel = Barrel(false);
            enemies = new[] { Enemy<Trooper>("Trooper", 10), Enemy<BurstTrooper>("BurstTrooper", 15), Enemy<AHPTrooper>("AHPTrooper", 20),
                Enemy<BatonTrooper>("BatonTrooper", 10), Enemy<DualieTrooper>("DualieTrooper", 40) };
            room = Room(false);
            bossRoom = Room(true);
        }

        /// <summary>
        /// A 1 × 1 texture named for the art it replaces; Blank wraps it in a sprite of the same
        /// name.
        /// </summary>
        static Texture2D Texture(string name) => new Texture2D(1, 1) { name = name };
        static Sprite Blank(string name) => Sprite.Create(Texture(name), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        static GameObject Bare(string name) => new GameObject(name);
        static GameObject Heart(string name) => new GameObject(name, typeof(Image), typeof(Animator));

        static Tile MakeTile(string name, bool wall = false)
        {
            Tile t = ScriptableObject.CreateInstance<Tile>();
            t.name = name;
            // Wall tiles collide as whole grid cells through a TilemapCollider2D; floor, minimap
            // and stairs tiles have no collider.
            t.colliderType = wall ? Tile.ColliderType.Grid : Tile.ColliderType.None;
            return t;
        }

        GameObject Bullet(string name, string tag)
        {
            // Bullets are triggers of radius 0.1 carrying a Bomb whose hitEffect is the shared hit
            // prefab; the tag is the one passed in.
            GameObject b = Tagged(new GameObject(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Bomb)), tag);
            b.GetComponent<CircleCollider2D>().radius = 0.1f;
            b.GetComponent<CircleCollider2D>().isTrigger = true;
            b.GetComponent<Bomb>().hitEffect = hit;
            return b;
        }

        /// <summary>
        /// plain = true gives a Barrel with sprites box0 to box4, showing box0, and a Light2D
        /// child; false gives an ExplBarrel holding the explosion prefab. Both are tagged Object
        /// and have radius 0.4.
        /// </summary>
        GameObject Barrel(bool plain)
        {
            GameObject b = Tagged(new GameObject(plain ? "Barrel" : "ExplBarrel", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer),
                plain ? typeof(Barrel) : typeof(ExplBarrel)), "Object");
            b.GetComponent<CircleCollider2D>().radius = 0.4f;
            if (plain)
            {
                for (int i = 0; i < 5; i++) Set(b.GetComponent<Barrel>(), "box" + i, Blank("box" + i));
                b.GetComponent<SpriteRenderer>().sprite = Blank("box0");
                Child(b, "Light", 0, 0, typeof(Light2D));
            }
            else Set(b.GetComponent<ExplBarrel>(), "explosionPrefab", explosion);
            return b;
        }

        /// <summary>
        /// The defaults fit the troopers; the boss room calls this with tag Boss, radius 0.5 and
        /// the fire point 0.9 up. Difficulty and the two effect prefabs go through Set, so they may
        /// be private or inherited fields.
        /// </summary>
        GameObject Enemy<T>(string name, float difficulty, string tag = "Enemy", float radius = 0.35f, float fireY = 0.6f) where T : Enemy
        {
            GameObject e = Tagged(new GameObject(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(Animator), typeof(T)), tag);
            e.GetComponent<CircleCollider2D>().radius = radius;
            T script = e.GetComponent<T>();
            Set(script, "Difficulty", difficulty);
            Set(script, "blasterEffectPrefab", muzzle);
            Set(script, "alertEffectPrefab", alert);
            Child(Child(e, "FireObject", 0, fireY), "Weapon", 0, 0, typeof(Animator));
            // DualieTrooper gets a second fire point 0.25 to the right, with its own Weapon.
            if (typeof(T) == typeof(DualieTrooper)) Child(Child(e, "FireObject 2", 0.25f, fireY), "Weapon", 0, 0, typeof(Animator));
            return e;
        }

        // A 21 x 17 room centred on its position; the boss room is closed on every side.
        GameObject Room(bool boss)
        {
            GameObject r = Tagged(new GameObject(boss ? "BossRoom" : "Room", typeof(Tilemap), typeof(TilemapCollider2D), typeof(RoomManager)), "Map");
            Set(r.GetComponent<RoomManager>(), "exitTile", stairs);
            GameObject filter = Child(r, "Filter", 0.5f, 0.5f, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Activator));
            // Cells x = -10..10 span -10 to 11 in local space and y = -8..8 span -8 to 9, so their
            // centre is (0.5, 0.5); at that offset, scale 21 × 17 covers the room exactly.
            filter.transform.localScale = new Vector3(21, 17, 1);
            filter.GetComponent<SpriteRenderer>().color = Color.black;
            filter.GetComponent<BoxCollider2D>().isTrigger = true;
            GameObject field = Child(r, "BattleGround", 0, 0, typeof(BoxCollider2D), typeof(BattleGround));
            field.transform.localScale = new Vector3(21, 17, 1);
            field.GetComponent<BoxCollider2D>().isTrigger = true;
            // The size is relative to that scale, so the trigger is 0.8 × 21 = 16.8 by 0.75 × 17 =
            // 12.75 units, inside the walls.
            field.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.75f);
            field.GetComponent<BattleGround>().barrelPrefab = barrel;
            field.GetComponent<BattleGround>().explBarrelPrefab = explBarrel;
            Tilemap tiles = r.GetComponent<Tilemap>(), map = Child(r, "Minimap", 0, 0, typeof(Tilemap)).GetComponent<Tilemap>();
            Tagged(Child(r, "Light", 0, 0, typeof(Light2D)), "Light");
            for (int x = -10; x <= 10; x++)
                for (int y = -8; y <= 8; y++)
                {
                    // In ordinary rooms, gap opens the middle cell of each side: (10, 0), (-10,
                    // 0), (0, 8) and (0, -8) become floor, where the doors and corridors below
                    // attach.
                    bool gap = !boss && (x == 0 || y == 0);
                    // Cells with |x| < 10 and |y| < 8 are floor. On the border, x = 10 takes the L
                    // tiles, x = -10 the R tiles, y = 8 wall_D and y = -8 wall_U, and corners
                    // combine two sides: (10, 8) gives wallDL and (-10, -8) gives wallUR.
                    Tile t = Math.Abs(x) < 10 && Math.Abs(y) < 8 || gap ? floor
                        : x == 10 ? (y == 8 ? wallDL : y == -8 ? wallUL : wallL)
                        : x == -10 ? (y == 8 ? wallDR : y == -8 ? wallUR : wallR)
                        : y == 8 ? wallD : wallU;
                    tiles.SetTile(new Vector3Int(x, y, 0), t);
                    // The minimap layer marks walls only: 72 border cells in the boss room, and 68
                    // in a room with its four gaps.
                    if (t != floor) map.SetTile(new Vector3Int(x, y, 0), minimap);
                }
            if (boss)
            {
                // The boss is built here as a child at local (0, 4) with Difficulty 0, and the
                // method returns before any door or corridor is added.
                GameObject b = Enemy<Boss>("Boss", 0, "Boss", 0.5f, 0.9f);
                b.transform.SetParent(r.transform);
                b.transform.localPosition = new Vector3(0, 4, 0);
                return r;
            }
            // Each tuple holds a corridor position just outside one gap, plus its startDir; (11,
            // 0, 2) is the right side.
            foreach (var (x, y, dir) in new[] { (11, 0, 2), (-11, 0, 0), (0, 9, 1), (0, -9, 3) })
            {
                // x - Sign(x) + 0.5 moves one cell back inward and to the cell centre. For (11, 0)
                // the door sits at (10.5, 0.5), the middle of gap cell (10, 0); for (0, 9) it sits
                // at (0.5, 8.5).
                GameObject door = Tagged(Child(r, "Door", x - Math.Sign(x) + 0.5f, y - Math.Sign(y) + 0.5f, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Door)), "Door");
                // Doors start fully transparent with their collider off, so the gaps are open when
                // the room is built.
                door.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                door.GetComponent<BoxCollider2D>().enabled = false;
                GameObject c = Tagged(Child(r, "Corridor", x, y, typeof(Tilemap), typeof(TilemapCollider2D), typeof(Corridor)), "Corridor");
                c.GetComponent<Corridor>().startDir = dir;
                GameObject cf = Child(c, "Filter", 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Activator));
                // The corridor's filter starts at zero size, and the corridor and its Minimap
                // tilemap are left empty here.
                cf.transform.localScale = new Vector3(0, 0, 1);
                cf.GetComponent<SpriteRenderer>().color = Color.black;
                cf.GetComponent<BoxCollider2D>().isTrigger = true;
                Child(c, "Minimap", 0, 0, typeof(Tilemap));
            }
            return r;
        }
    }
}
