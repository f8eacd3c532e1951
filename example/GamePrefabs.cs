/*
 * Builds the level scenes' prefabs and registers the ones loaded by resource path. Register stores
 * a factory under each character path and under one backdrop path per distinct space_id read from
 * the gamedata file; none of them is built until its entry is invoked. Build makes the inspector
 * prefabs into a Set, creating one particle effect first and handing that same object to every
 * hazard, the asteroid and the portal. Each prefab is built inside a lambda passed to
 * Engine.Asset, and Body supplies the common gravity-free rigidbody that callers then adjust.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using static Wiring;

/// <summary>
/// The level scenes' prefabs: the Resources ones the code loads by path (the characters
/// Prefabs/Fixies/&lt;name&gt; and the backdrops Prefabs/NewSpace/SpaceScene_&lt;space_id&gt;) and the
/// ones the scene's scripts hold in the inspector (bones, batteries, bonuses, hazards, the portal,
/// effects and UI rows), each with the components and tags the code looks up.
/// </summary>
public static class GamePrefabs
{
	/// <summary>
	/// Register walks these names in this order; each name becomes both the prefab's object name
	/// and the last part of its resource path.
	/// </summary>
	public static readonly string[] Characters = { "Nolik", "Simka", "Verta", "Shpulya", "Dedus", "Firer" };

	/// <summary>The prefabs a level scene holds in its inspector fields.</summary>
	public sealed class Set
	{
		/// <summary>
		/// Effect is a single particle object that Build hands to the hazards, the asteroid, the
		/// portal and, through GameScene, to GameHandler's five effect fields.
		/// </summary>
		public GameObject Bone, Effect, BoughtBonus, StartShopItem;
		/// <summary>
		/// Batteries holds four bones ordered ONE to FOUR, and Bonuses holds eighteen entries, one
		/// per Bonus call in Build.
		/// </summary>
		public GameObject[] Batteries, Bonuses, Asteroids, Bombs, Rockets, Crystals, Portals;
	}

	/// <summary>
	/// Only fills the Engine.Resources table; each entry is a lambda, so Character or the backdrop
	/// factory runs only when that path is looked up.
	/// </summary>
	public static void Register()
	{
		foreach (string n in Characters)
		{
			// Each lambda captures its own local copy, so the path "Prefabs/Fixies/Simka" builds a
			// character named Simka and not the last name in the list.
			string name = n;
			Engine.Resources["Prefabs/Fixies/" + name] = () => Character(name);
		}
		// With space ids 1 and 2 in the table, the paths "Prefabs/NewSpace/SpaceScene_1" and
		// "Prefabs/NewSpace/SpaceScene_2" are registered, each building an empty object of that
		// name.
		foreach (int id in SpaceIds())
		{
			string name = "SpaceScene_" + id;
			Engine.Resources["Prefabs/NewSpace/" + name] = () => Engine.Asset(() => new GameObject(name));
		}
	}

	/// <summary>Every space_id of the level table in the game's data file.</summary>
	static IEnumerable<int> SpaceIds()
	{
		string path = Path.Combine(AppContext.BaseDirectory, "gamedata");
		// With no data file beside the program, no backdrop paths are registered at all.
		if (!File.Exists(path)) return new int[0];
		using (var db = new SQLite.SQLiteConnection(path, SQLite.SQLiteOpenFlags.ReadOnly))
		{
			// DISTINCT keeps each backdrop path from being registered more than once when many
			// levels share a space.
			return db.QueryScalars<int>("SELECT DISTINCT space_id FROM level_data");
		}
	}

	/// <summary>
	/// Every body starts at mass 20 with gravity off; Character and Bone lower the mass to 1, while
	/// hazards and the asteroid keep 20.
	/// </summary>
	static Rigidbody Body(GameObject go, RigidbodyConstraints constraints)
	{
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.mass = 20f;
		rb.constraints = constraints;
		return rb;
	}

	/// <summary>A one-shot effect that removes itself after a second.</summary>
	static GameObject Effect(string name)
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject(name);
			go.AddComponent<ParticleSystem>();
			go.AddComponent<OneShotComplexFXScript>().FXTime = 1f;
			return go;
		});
	}

	/// <summary>A character: BelkaController with its rig, collider tagged "Belka", shield, emitters, animator and body.</summary>
	public static GameObject Character(string name)
	{
		// Both effects are built once per Character call, outside the lambda, and the lambda only
		// stores references to them.
		GameObject border = Effect("BorderEffect"), teleport = Effect("TeleportEffect");
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject(name);
			go.AddComponent<Animator>();
			// No constraints, unlike the frozen pickups and hazards, so this body is free to move
			// and turn.
			Rigidbody rb = Body(go, RigidbodyConstraints.None);
			rb.mass = 1f;
			rb.drag = 0f;
			BelkaController b = go.AddComponent<BelkaController>();
			b.Rig = Child(go, "Rig").transform;
			GameObject body = Child(b.Rig.gameObject, "Body");
			body.tag = "Belka";
			// A capsule of radius 0.15 and height 0.4 on the "Body" child carries the "Belka" tag,
			// not the root.
			b.MainCollider = body.AddComponent<CapsuleCollider>();
			b.MainCollider.radius = 0.15f;
			b.MainCollider.height = 0.4f;
			b.MainRenderer = body.AddComponent<MeshRenderer>();
			GameObject shield = Child(go, "Shield");
			shield.AddComponent<SphereCollider>().radius = 0.3f;
			b.Shield = shield.AddComponent<ShieldSphereScript>();
			b.Shield.MainRenderer = shield.AddComponent<MeshRenderer>();
			// The shield starts hidden, with its 0.3 sphere collider sitting outside the 0.15
			// capsule.
			shield.SetActive(false);
			b.Parlyz = Add<ParticleSystem>(go, "Parlyz");
			b.LeftEmitter = Add<ParticleSystem>(go, "LeftEmitter").transform;
			b.RightEmitter = Add<ParticleSystem>(go, "RightEmitter").transform;
			b.BorderEffect = border;
			b.TeleportEffect = teleport;
			b.Speed = 3f;
			b.TurnSpeed = 1f;
			b.BoosterColor = Color.yellow;
			b.SlowerColor = Color.blue;
			return go;
		});
	}

	/// <summary>
	/// The shared effect must be made first, because the hazard, asteroid and portal builders each
	/// take it as an argument.
	/// </summary>
	public static Set Build()
	{
		Set s = new Set();
		s.Effect = Effect("Particles");
		s.Bone = Bone("Bone", BatteryType.SIMPLE);
		// The array index follows the battery type: index 0 is ONE, green, and index 3 is FOUR,
		// red.
		s.Batteries = new[] { Bone("BatteryGreen", BatteryType.ONE), Bone("BatteryBlue", BatteryType.TWO), Bone("BatteryViolet", BatteryType.THREE), Bone("BatteryRed", BatteryType.FOUR) };
		// Both speed entries use BelkaSpeedChangerScript; the extra argument sets its
		// SpeedMultiplier to 2 for the booster and 0.5 for the slower. The last three ids are cast
		// from plain numbers, so their object names read Bonus_115, Bonus_116 and Bonus_117 unless
		// the enum has names for them.
		s.Bonuses = new[] {
			Bonus<MagnetScript>(ShopItemType.MAGNET), Bonus<BalloonScript>(ShopItemType.BALLOONS), Bonus<BoneMultiplierScript>(ShopItemType.BONEMULTIPLIER),
			Bonus<ScoreMultiplierScript>(ShopItemType.SCOREMULTIPLIER), Bonus<HyperBombScript>(ShopItemType.HYPERBOMB), Bonus<ShieldScript>(ShopItemType.SHIELD),
			Bonus<SlowMoScript>(ShopItemType.SLOWMO), Bonus<BelkaSpeedChangerScript>(ShopItemType.SPEEDBOOSTER, 2f), Bonus<BelkaSpeedChangerScript>(ShopItemType.SPEEDSLOWER, 0.5f),
			Bonus<MedkitScript>(ShopItemType.MEDKIT), Bonus<BonusScript>(ShopItemType.SAVEFILE), Bonus<AddFuelScript>(ShopItemType.ADDFUEL),
			Bonus<AddLifeScript>(ShopItemType.ADDLIFE), Bonus<FuelContainerScript>(ShopItemType.FUELCONTAINER), Bonus<BonusScript>(ShopItemType.ANTIGRAVITY),
			Bonus<AntiMagnetScript>((ShopItemType)115), Bonus<FogScript>((ShopItemType)116), Bonus<InverseHandlingScript>((ShopItemType)117) };
		s.Asteroids = new[] { Asteroid(s.Effect) };
		s.Bombs = new[] { Hazard<BombScript>("Bomb", s.Effect) };
		s.Rockets = new[] { Hazard<RocketScript>("Rocket", s.Effect) };
		s.Crystals = new[] { Hazard<CrystalScript>("Crystal", s.Effect) };
		s.Portals = new[] { Portal(s.Effect) };
		s.BoughtBonus = BoughtBonus();
		s.StartShopItem = StartShopItem();
		return s;
	}

	/// <summary>A bone or battery: BoneScript with its shine, renderers, a body on continuous detection (the magnet pulls it through the character between steps) and a solid collider.</summary>
	static GameObject Bone(string name, BatteryType type)
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject(name);
			// Frozen on every axis, but the body still uses continuous collision detection, and a
			// solid 0.3 box is added below.
			Rigidbody rb = Body(go, RigidbodyConstraints.FreezeAll);
			rb.mass = 1f;
			rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
			BoneScript bs = go.AddComponent<BoneScript>();
			bs.Type = type;
			bs.Shining = Add<ParticleSystem>(go, "Shining").gameObject;
			bs.BoneRenderer = Add<MeshRenderer>(go, "Bone");
			bs.BalloonRenderer = Add<MeshRenderer>(go, "Balloon");
			return go;
		});
	}

	/// <summary>
	/// speed is used only when T is a BelkaSpeedChangerScript; for every other bonus type the
	/// default 0 is ignored.
	/// </summary>
	static GameObject Bonus<T>(ShopItemType id, float speed = 0f) where T : BonusScript
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject("Bonus_" + id);
			BoxCollider c = go.AddComponent<BoxCollider>();
			c.size = Vector3.one * 0.3f;
			// Unlike the bones and hazards, a bonus collider is a trigger, so it is picked up by
			// overlap rather than by collision.
			c.isTrigger = true;
			T b = go.AddComponent<T>();
			b.Id = (int)id;
			b.BonusTime = 10f;
			if (b is BelkaSpeedChangerScript sc) sc.SpeedMultiplier = speed;
			return go;
		});
	}

	/// <summary>A hazard with its tag, solid collider, frozen body, renderers and explosion.</summary>
	static GameObject Hazard<T>(string tag, GameObject explosion) where T : SpaceObjectScript
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject(tag);
			go.tag = tag;
			Body(go, RigidbodyConstraints.FreezeAll);
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
			T h = go.AddComponent<T>();
			// The main renderer's child is named after the tag, for example "BombRenderer", while
			// every hazard's second renderer is named "Balloon".
			MeshRenderer main = Add<MeshRenderer>(go, tag + "Renderer"), balloon = Add<MeshRenderer>(go, "Balloon");
			// The pattern match on the added component decides the wiring; any T outside these
			// three cases gets only the common parts above.
			switch (h)
			{
				case BombScript b:
					// Only bombs are moved to the "Bomb" layer; rockets and crystals stay on the
					// default layer.
					go.layer = LayerMask.NameToLayer("Bomb");
					b.Explosion = explosion; b.BombRenderer = main; b.BalloonRenderer = balloon;
					break;
				case RocketScript r:
					r.Explosion = explosion; r.Fire = Child(go, "Fire"); r.RocketRenderer = main; r.BalloonRenderer = balloon;
					r.CustomSpeed = 1f;
					break;
				case CrystalScript c:
					c.Explosion = explosion; c.CrystalRenderer = main; c.BalloonRenderer = balloon;
					c.Parlyz = Add<ParticleSystem>(go, "Parlyz");
					// The balloon collider size, 0.5, is larger than the 0.4 box collider the
					// crystal is built with.
					c.CrystalColliderSize = Vector3.one * 0.4f; c.BalloonColliderSize = Vector3.one * 0.5f;
					break;
			}
			return go;
		});
	}

	/// <summary>An asteroid: AsteroidScript tagged "Asteroid" with its gravity field (GravityScript trigger, off until chosen).</summary>
	static GameObject Asteroid(GameObject explosion)
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject("Asteroid");
			go.tag = "Asteroid";
			Body(go, RigidbodyConstraints.FreezeAll);
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
			AsteroidScript a = go.AddComponent<AsteroidScript>();
			a.Explosion = explosion;
			a.AsteroidRenderer = Add<MeshRenderer>(go, "AsteroidRenderer");
			a.BalloonRenderer = Add<MeshRenderer>(go, "Balloon");
			a.AsteroidColliderSize = Vector3.one * 0.4f;
			a.BalloonColliderSize = Vector3.one * 0.5f;
			// The gravity field is a 1.2 radius trigger sphere, three times the 0.4 box, kept on
			// its own child so it can be switched off separately.
			a.GravityCollider = Child(go, "Gravity");
			SphereCollider field = a.GravityCollider.AddComponent<SphereCollider>();
			field.radius = 1.2f;
			field.isTrigger = true;
			a.GravityCollider.AddComponent<GravityScript>();
			// The field and its pulse particles both start inactive and are left for
			// AsteroidScript to turn on.
			a.GravityCollider.SetActive(false);
			a.GravityPulse = Add<ParticleSystem>(go, "GravityPulse");
			a.GravityPulse.gameObject.SetActive(false);
			return go;
		});
	}

	/// <summary>The portal: PortalScript whose MainCollider is an ExternalColliderScript trigger, with its own camera joint.</summary>
	static GameObject Portal(GameObject effect)
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject("Portal");
			PortalScript p = go.AddComponent<PortalScript>();
			p.ScaleSpeed = 1f;
			p.RotationSpeed = 1f;
			GameObject col = Child(go, "MainCollider");
			SphereCollider sc = col.AddComponent<SphereCollider>();
			sc.radius = 0.4f;
			sc.isTrigger = true;
			p.MainCollider = col.AddComponent<ExternalColliderScript>();
			// The single shared effect object fills both the enter and the after slot.
			p.EnterEffect = effect;
			p.AfterEffect = effect;
			p.MainEffect = Child(go, "MainEffect");
			p.CameraJoint = Child(go, "PortalCameraJoint").transform;
			// The portal camera sits 2 units back along the joint's local z, and the joint starts
			// inactive, which also keeps that camera off.
			Add<Camera>(p.CameraJoint.gameObject, "PortalCamera").transform.localPosition = new Vector3(0f, 0f, -2f);
			p.CameraJoint.gameObject.SetActive(false);
			return go;
		});
	}

	/// <summary>The HUD button of a bonus bought for coins.</summary>
	static GameObject BoughtBonus()
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject("BoughtBonus");
			go.AddComponent<UISprite>();
			go.AddComponent<BoxCollider>();
			BoughtBonusScript b = go.AddComponent<BoughtBonusScript>();
			b.BonusIcon = Add<UISprite>(go, "Icon");
			b.TimeBg = Child(go, "TimeBg").transform;
			// The time background starts hidden.
			b.TimeBg.gameObject.SetActive(false);
			return go;
		});
	}

	/// <summary>A start shop row: StartShopItemScript with UIStretch and its Choose/Buy buttons (UIButtonClickEvent).</summary>
	static GameObject StartShopItem()
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject("StartShopItem");
			go.AddComponent<UIStretch>();
			StartShopItemScript s = go.AddComponent<StartShopItemScript>();
			s.Icon = Add<UISprite>(go, "Icon");
			s.IconBg = Add<UISprite>(go, "IconBg");
			s.Count = Add<UILabel>(go, "Count");
			s.Name = Add<UILabel>(go, "Name");
			s.Price = Add<UILabel>(go, "Price");
			s.CurrencyIcon = Add<UISprite>(go, "CurrencyIcon");
			s.ChooseButton = Add<UISprite>(go, "ChooseButton");
			// Choose and Buy get only a collider and a UIButtonClickEvent with no handler attached
			// here, whereas the info button below is wired straight to OnInfoPressed.
			s.ChooseButton.gameObject.AddComponent<BoxCollider>();
			s.ChooseButton.gameObject.AddComponent<UIButtonClickEvent>();
			s.ChooseButtonIcon = Add<UISprite>(s.ChooseButton.gameObject, "ChooseIcon");
			s.BuyButton = Add<UISprite>(go, "BuyButton");
			s.BuyButton.gameObject.AddComponent<BoxCollider>();
			s.BuyButton.gameObject.AddComponent<UIButtonClickEvent>();
			Add<BoxCollider>(go, "InfoButton").gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(s, "OnInfoPressed"));
			return go;
		});
	}
}
