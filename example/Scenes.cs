// Scene building in code: the menu scene (0), the helpers both scenes use. The game scene is in SceneGame.cs.
// Inspector fields are set right after AddComponent; the engine runs Awake once the builder returns.
using UnityEngine;

public static partial class Scenes
{
	public static int current = -1;
	static IpadRotation rotation;

	public static void Register()
	{
		Host.RegisterScene(0, BuildMenu);
		Host.RegisterScene(1, BuildGame);
		// The project's physics settings: a car is 80 units long, about 20 units to a metre.
		Physics.gravity = new Vector3(0, -196.2f, 0);
		UIToolkit.imageSizes["titleBkgArt_1.png"] = new Vector2(640, 960);
		UIToolkit.imageSizes["missionBkg_1.png"] = new Vector2(640, 960);
		UIToolkit.imageSizes["uiLoading.png"] = new Vector2(640, 960);
		UIToolkit.imageSizes["gameOverBkg_1.png"] = new Vector2(640, 960);
	}

	public static void BuildMenu()
	{
		current = 0;
		UIToolkit main, top;
		UiRoot(out main, out top);
		Fade();
		Sfx("bgm_title uiFade uiBtnDwn explTitle uiMissionStart roar01 roar02 roar03 roar04 roar05");
		Add<SfxSetupVoicesMain>("VoicesMain").tDirNews = Voices("News", 4);

		GameObject init = Obj("InitMenu");
		init.AddComponent<InitMenu>();
		init.AddComponent<Level>();

		GuiTitle title = Add<GuiTitle>("GuiTitle");
		title.uiToolkit = main;
		GameObject logo = Obj("Title", null, 160, -101, -152.68f);
		logo.AddComponent<GuiTitleShake>();
		Box("TitleLetters", logo.transform, 300, 80, 10);
		title.TR_Title = logo.transform;
		title.FX_titleA = Emitter("FX_titleA", title.transform);
		title.FX_titleB = Emitter("FX_titleB", title.transform);
		title.FX_SmokeBkg = Emitter("FX_SmokeBkg", title.transform);

		GuiMission mission = Add<GuiMission>("GuiMission");
		mission.uiToolkit = main;
		mission.uiToolkitTop = top;
		mission.txtRender = Text("txtRender", mission.transform);
		mission.txtRenderScore = Text("txtRenderScore", mission.transform);
		AniReporter rep = mission.aniReporter = Add<AniReporter>("Reporter", mission.transform);
		GameObject face = Box("ReporterFace", rep.transform, 100, 120, 10);
		Box("d_mouthSwitch", face.transform, 30, 10, 2, 0, 30, -6);
		Box("d_eyeSwitch", face.transform, 50, 10, 2, 0, 80, -6);
		rep.ani = face.AddComponent<Animation>();
		foreach (string clip in new string[] { "eye0", "mouth0", "mouth1", "mic" })
			rep.ani.AddClip(new AnimationClip(clip, 1.2f), clip);
		rep.tvBackground = Box("tvBackground", rep.transform, 320, 240, 1, 0, 0, 20);

		GuiGameOver over = Add<GuiGameOver>("GuiGameOver");
		over.uiToolkit = main;
		over.txtRender = Text("txtRender", over.transform);
		if (!rotation) rotation = Add<IpadRotation>("IpadRotation");
		Add<InputIOS>("InputIOS");
	}

	// ---- helpers

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component
	{
		return Obj(name, parent, x, y, z).AddComponent<T>();
	}

	// An object with a placeholder box mesh w x h x d standing on its origin (centred in x and z).
	static GameObject Box(string name, Transform parent, float w, float h, float d, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = Obj(name, parent, x, y, z);
		Mesh m = new Mesh();
		Vector3[] v = new Vector3[8];
		for (int i = 0; i < 8; i++)
			v[i] = new Vector3(((i & 1) - 0.5f) * w, (i >> 1 & 1) * h, ((i >> 2 & 1) - 0.5f) * d);
		m.vertices = v;
		m.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		g.AddComponent<MeshFilter>().mesh = m;
		g.AddComponent<MeshRenderer>().material = Mat(Color.white);
		return g;
	}

	static Material Mat(Color c)
	{
		Material m = new Material(Shader.Find("Diffuse"));
		m.color = c;
		return m;
	}

	static ParticleEmitter Emitter(string name, Transform parent)
	{
		GameObject g = Obj(name, parent);
		g.AddComponent<ParticleRenderer>();
		return g.AddComponent<ParticleEmitter>();
	}

	static TextRenderer Text(string name, Transform parent)
	{
		TextRenderer t = Add<TextRenderer>(name, parent);
		t.material = Mat(Color.white);
		return t;
	}

	// A silent clip of the given length on an AudioSource named by its sound id.
	static AudioSource Sound(Transform parent, string id, float seconds)
	{
		AudioSource s = Add<AudioSource>(id, parent);
		s.clip = AudioClip.Create(id, (int)(seconds * 44100), 1, 44100, false, false);
		return s;
	}

	// SfxManager with a source per id; music ids get long clips.
	static void Sfx(string ids)
	{
		GameObject g = Obj("SfxManager");
		foreach (string id in ids.Split(' '))
			Sound(g.transform, id, id.StartsWith("bgm") || id.StartsWith("music") ? 60 : id.StartsWith("heliLoop") ? 3 : 1);
		g.AddComponent<SfxManager>();
	}

	// A voice set: a transform whose children are sources named 01, 02, ...
	static Transform Voices(string name, int count)
	{
		Transform t = Obj(name).transform;
		for (int i = 1; i <= count; i++) Sound(t, "0" + i, 1.5f);
		return t;
	}

	// The UI root "UIToolkit" (UI, CmpFixUiToolkitSize) with its camera, the main toolkit, then "top".
	static Transform UiRoot(out UIToolkit main, out UIToolkit top)
	{
		GameObject root = Obj("UIToolkit");
		root.AddComponent<UI>();
		root.AddComponent<CmpFixUiToolkitSize>();
		Add<Camera>("UICamera", root.transform);
		main = Add<UIToolkit>("main", root.transform);
		top = Add<UIToolkit>("top", root.transform);
		return root.transform;
	}

	// The full-screen black quad; it starts opaque.
	static void Fade()
	{
		GameObject g = Box("BlackFade", null, 640, 960, 1);
		g.renderer.material.color = new Color(0, 0, 0, 1);
		g.AddComponent<GuiBlackFade>();
	}
}
