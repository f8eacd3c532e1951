using UnityEngine;
using Vuforia;

/// <summary>
/// The AR parts of ARGameScene, added by GameScene.Build(true): the AR camera with its background
/// plane, the predefined image target and the user-defined one (each an ImageTargetBehaviour with a
/// DefaultTrackableEventHandler), the user-defined target builder (UserDefinedTargetEventHandler,
/// its template the user target's handler), and in the UI the target menu (TargetHandlerScript) with
/// its buttons and back buttons and the lost-target container, which is the handlers' info label.
/// The joysticks are the scene's own (GameScene); in AR GameHandler reads them.
/// </summary>
public static class ARScene
{
	/// <summary>Adds the AR-only objects and sets GameHandler's AR references.</summary>
	public static void Add(GameObject root)
	{
		GameHandler h = root.GetComponent<GameHandler>();
		GameObject ui = h.GamePanel.transform.parent.gameObject;

		// The AR camera: the camera image on its background plane, or the space backdrop.
		GameObject arCamera = new GameObject("ARCamera");
		h.BgPlane = Wiring.Child(arCamera, "BackgroundPlane");
		h.BgPlane.AddComponent<BackgroundPlaneBehaviour>();
		GameObject backdrop = Wiring.Child(arCamera, "SpaceBackdrop");
		backdrop.SetActive(false);

		// The target menu: predefined target, a new photo target, the last photo target.
		TargetHandlerScript menu = Wiring.Add<TargetHandlerScript>(ui, "TargetMenu");
		h.TargetHandler = menu;
		menu.GamePanel = h.GamePanel;
		menu.SetTargetButton = h.TargetButton;
		h.TargetButton.SetActive(false);
		menu.TargetBackButton = BackButton(ui, "TargetBackButton");
		menu.UserTargetBackButton = BackButton(menu.gameObject, "UserTargetBackButton");
		GameScene.Button(menu.gameObject, "PredefinedButton", menu, "OnPrefinedTargetPressed");
		GameScene.Button(menu.gameObject, "UserDefinedButton", menu, "OnUserDefinedTargetPressed");
		GameScene.Button(menu.gameObject, "ExistingButton", menu, "OnExistingUserDefined");

		// Shown while the camera looks for the target; its Back returns to the target menu.
		LostTargetContainerScript lost = Wiring.Add<LostTargetContainerScript>(ui, "LostTargetContainer");
		lost.TrackingMenuContainer = menu.gameObject;
		lost.gameObject.AddComponent<UILabel>().text = "Point the camera at the target";
		GameScene.Button(lost.gameObject, "Back", lost, "OnBackButtonPressed");
		lost.gameObject.SetActive(false);

		menu.PredefinedImageTarget = Target("ImageTarget", menu, backdrop, h.BgPlane, lost.gameObject).gameObject;
		DefaultTrackableEventHandler user = Target("UserDefinedTarget", menu, backdrop, h.BgPlane, lost.gameObject);
		menu.UserDefinedImageTarget = user.gameObject;
		menu.GameScene = Wiring.Child(user.gameObject, "UserTargetScene");

		// The builder of photo targets: its new target is the user target's template.
		GameObject builder = new GameObject("UserDefinedTargetBuilder");
		builder.SetActive(false);
		builder.AddComponent<UserDefinedTargetEventHandler>().ImageTargetTemplate = user;
		menu.UserDefinedEventHandler = builder;
	}

	static DefaultTrackableEventHandler Target(string name, TargetHandlerScript menu, GameObject backdrop, GameObject bgPlane, GameObject info)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<ImageTargetBehaviour>().TrackableName = name;
		DefaultTrackableEventHandler handler = go.AddComponent<DefaultTrackableEventHandler>();
		handler.TargetBackButton = menu.TargetBackButton;
		handler.SpaceScene = backdrop;
		handler.BgPlane = bgPlane;
		handler.InfoLabel = info;
		handler.ParentTarget = go;
		return handler;
	}

	static BackButtonScript BackButton(GameObject parent, string name)
	{
		BackButtonScript b = Wiring.Add<BackButtonScript>(parent, name);
		b.gameObject.AddComponent<UISprite>();
		b.gameObject.AddComponent<BoxCollider>();
		return b;
	}
}
