/*
 * Holds two public lists of audio clips, one named SkillLaunch and one named Attack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Marble.Scripts.Scenes.MainScene
{
    internal class TEST
    {
	    public List<AudioClip> SkillLaunch = new List<AudioClip>();
	    public List<AudioClip> Attack = new List<AudioClip>();
    }
}
