/*
 * Lists every loaded texture with its runtime memory size, largest first. OnUpdate rebuilds the
 * list once per second of scaled time, and the GUI pass only draws the cached list inside a scroll
 * view that a one-finger drag also moves.
 */
using UnityEngine;
using UnityEngine.Profiling;
using System.Collections.Generic;


public class TextureInfosWatcher : ADebugWatcher
{
    private class TextureInfo
    {
        public string textureName = string.Empty;
        /// <summary>
        /// The profiler's runtime memory figure in bytes, cast to uint.
        /// </summary>
        public uint size;
    }


    private float updateDelay = 1f;

    private List<TextureInfo> textureInfoList = new List<TextureInfo>();
    //--------------------------------------------

    private Vector2 scrollPos = Vector2.zero;
    /// <summary>
    /// Starts at 0, so the first OnUpdate fills the list at once.
    /// </summary>
    private float timer;

    //--------------------------------------------
    public override string Title
    {
        get { return "LOADED TEXTURES"; }
    }
    //--------------------------------------------


    protected override void OnDisplayGUI()
    {
        this.scrollPos = UnityEngine.GUILayout.BeginScrollView(this.scrollPos, false, false);
        foreach (TextureInfo info in textureInfoList)
        {
            GUILayout.Label(info.textureName + " : " + DebugMenu.GetStringForMemorySize(info.size));
        }
        GUILayout.EndScrollView();

    }
    //--------------------------------------------

    protected override void OnUpdate()
    {
        timer -= Time.deltaTime;

        if(timer <= 0f)
        {
            timer = updateDelay;
            updateTextureMemorySize();
        }

        if(Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];

            if (touch.phase == TouchPhase.Moved)
            {
                scrollPos.y += touch.deltaPosition.y;
            }
        }
    }

    //--------------------------------------------

    private void updateTextureMemorySize()
    {
        Object[] textureList = Resources.FindObjectsOfTypeAll(typeof(Texture));

        // Clearing before the rescan drops textures that have since been unloaded; textures
        // sharing a name still get one row each.
        textureInfoList.Clear();

        foreach (Object t in textureList)
        {
            Texture tex = (Texture)t;

            TextureInfo textureInfo = new TextureInfo();
            textureInfo.textureName = tex.name;
            textureInfo.size = (uint)Profiler.GetRuntimeMemorySize(tex);
            textureInfoList.Add(textureInfo);
        }
        // Swapping x and y in the comparison sorts descending, so sizes of 4, 16 and 1 MB list as
        // 16, 4, 1.
        textureInfoList.Sort((x,y) => y.size.CompareTo(x.size));
    }
}
