/*
 * Shows general runtime information: the active scene, screen size, FPS, texture count and memory,
 * and allocated and reserved memory. Buttons on the same panel reset the game, cycle the quality
 * level and load two named scenes. OnUpdate produces the numbers the GUI pass reads, counting
 * frames on every call and rescanning all loaded textures whenever its timer runs out. The GUI
 * pass only reads these fields, so the texture figures can be up to half a second of scaled time
 * old. A one-finger drag scrolls the view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Profiling;



public class GeneralInfosWatcher : ADebugWatcher
{
    private int frameCount;
    private float dt;
    private float fps;
    /// <summary>
    /// Number of FPS recalculations per second; 4 gives a window of 0.25 s.
    /// </summary>
    private float updateRate = 4f;

    private int textureCount;
    private uint textureMemorySize;

    //--------------------------------------------

    private Vector2 scrollPos = Vector2.zero;
    private float timer;
    /// <summary>
    /// Seconds of scaled time between texture rescans; timer starts at 0, so the first OnUpdate
    /// rescans at once.
    /// </summary>
    private float updateDelay = 0.5f;

    //--------------------------------------------
    public override string Title
    {
        get { return "GENERAL"; }
    }


    //--------------------------------------------

    private string getStringForFPS(int currentFps)
    {
        string text = currentFps.ToString();

        // Wraps the number in rich-text color tags: under 10 is red, 10 to 24 is yellow, and 25 or
        // more is untagged. The caller truncates, so 24.9 fps shows as a yellow 24.
        if (currentFps < 10)
            text = "<color=red>" + text + "</color>";
        else if (currentFps < 25)
            text = "<color=yellow>" + text + "</color>";

        return text;
    }

    //--------------------------------------------

    protected override void OnDisplayGUI()
    {
        this.scrollPos = UnityEngine.GUILayout.BeginScrollView(this.scrollPos);
        GUILayout.Label("Current scene : " + SceneManager.GetActiveScene().name);
        GUILayout.Label("Version : " + "1.0.0");
        GUILayout.Label("Env Type : " + VersionHolder.EnvType);
        GUILayout.Label("DATA version : " + MonoSingleton<WebModelData>.GetInstance.MasterData.MasterVersion);
        GUILayout.Label("Screen WIDTHxHEIGHT : " + Screen.width + "x" + Screen.height);
        GUILayout.Label("FPS : " + getStringForFPS((int)fps));
        GUILayout.Label("TextureCount : " + textureCount.ToString());
        GUILayout.Label("TextureMemory : " + DebugMenu.GetStringForMemorySize(textureMemorySize));
        GUILayout.Label("Allocated memory : " + DebugMenu.GetStringForMemorySize(Profiler.GetTotalAllocatedMemory()));
        GUILayout.Label("Reserved memory : " + DebugMenu.GetStringForMemorySize(Profiler.GetTotalReservedMemory()));

        if(GUILayout.Button("RESET GAME",
            GUILayout.MinHeight(40)))
        {
            ResetSceneController.ResetGame();
        }

        // The level is read before the button is handled, so the label below still names the old
        // level on the pass where the switch is clicked.
        int currentQualityLevel = UnityEngine.QualitySettings.GetQualityLevel();

        if (GUILayout.Button("Quality switch",
            GUILayout.MinHeight(40)))
        {
            int newQualityLevel = currentQualityLevel + 1;
            // Wraps past the last level; for example, with 6 quality names a press at level 5 goes
            // to 0.
            if (newQualityLevel >= UnityEngine.QualitySettings.names.Length)
                newQualityLevel = 0;

            UnityEngine.QualitySettings.SetQualityLevel(newQualityLevel);
        }
        GUILayout.Label("Current quality : " + UnityEngine.QualitySettings.names[currentQualityLevel]);

        GUILayout.Space(20f);

        if (GUILayout.Button("MAP SELECTION",
            GUILayout.MinHeight(40)))
        {
            WorldManager.LoadLevel("BattleTestAndSelectionScene");
        }

        if (GUILayout.Button("MODEL WATCHER",
            GUILayout.MinHeight(40)))
        {
            WorldManager.LoadLevel("ModelWatcherTestScene");
        }
        
        GUILayout.EndScrollView();
    }


    //--------------------------------------------


    private void updateFPS()
    {
        frameCount++;
        dt += Time.unscaledDeltaTime;
        // Once more than 0.25 s has passed, fps is frames divided by elapsed time, so 16 frames in
        // 0.26 s gives about 61.5. Only one window is subtracted, so the leftover 0.01 s carries
        // into the next window while frameCount restarts at 0. Unscaled time keeps the count right
        // when timeScale is 0 or changed.
        if (dt > 1f / updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            dt -= 1f / updateRate;
        }
    }


    //--------------------------------------------


    private void updateTextureMemorySize()
    {
        // FindObjectsOfTypeAll returns every loaded Texture, not only those used by the active
        // scene.
        Object[] textureList = Resources.FindObjectsOfTypeAll( typeof( Texture ) );

        textureCount = textureList.Length;
        textureMemorySize = 0;

        foreach( Object t in textureList )
        {
            Texture tex = ( Texture )t;
            // Sizes are summed as uint with no overflow check, so a total above uint.MaxValue
            // bytes wraps around.
            textureMemorySize +=(uint)Profiler.GetRuntimeMemorySize(tex);
        }
    }

    //--------------------------------------------

    protected override void OnUpdate()
    {
        updateFPS();

        // Time.deltaTime is scaled, so with timeScale at 0 the texture figures stop refreshing
        // while FPS keeps updating.
        timer -= Time.deltaTime;

        if (timer <= 0f)
        {
            timer = updateDelay;
            updateTextureMemorySize();
        }

        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];

            if (touch.phase == TouchPhase.Moved)
            {
                scrollPos.y += touch.deltaPosition.y;
            }
        }
    }
}
