using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Models;

public class BattleMapLoader : SimpleSingleton<BattleMapLoader>
{
    List<MasterData_MapGroup> MapGroups = new List<MasterData_MapGroup>();
    public bool IsLoaded { get; private set; }

    public bool IsSwitchingMap { get; private set; }
    public event System.Action OnStartMapSwitch;
    public event System.Action OnEndMapSwitch;
    public event System.Action OnMapLoaded;

    #region Victory and last stage 
    public int VictoryMapID = 0;
    const int DefaultVictoryMapID = 9001;
    #endregion

    #region MapGroup
    public int CurrentMapIndex { get; private set; }

    public int MapCount
    {
        get
        {
            return MapGroups != null ? MapGroups.Count : 0;
        }
    }

    public string CurrentMapName
    {
        get
        {
            return GetSceneNameForIndex(CurrentMapIndex);
        }
    }

    public bool IsOnLastMap
    {
        get
        {
            return CurrentMapIndex >= (MapGroups.Count - 1);
        }
    }
    #endregion

    #region Battle GamePlay Points
    List<IGameplayPoint> NextMapWarpPoints = new List<IGameplayPoint>();

    List<InterestPoint> InterestPoints = new List<InterestPoint>();
    int currInterestPointIndex = InterestPointDefaultIndex;
    InterestPoint CurrInterestPoint = null;
    const int InterestPointDefaultIndex = 1;    // By default, the Interest PointIndex is 1

    List<IGameplayPoint> SafeAreas = new List<IGameplayPoint>();

    List<IGameplayPoint> ObjectiveItems = new List<IGameplayPoint>();
    #endregion

    void Start()
    {
        MapGroups.Clear();
        CurrentMapIndex = 0;

        if (SceneHelper.IsCurrentSceneName("BattleScene"))
        {
            MapGroups = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.MapGroups;
            VictoryMapID = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.win_id;
        }

		#if !STANDALONE_APP
        if (Debug.isDebugBuild)
        {
            var overrider = FindObjectOfType<BattleMapOverrider>();
            if (overrider != null && overrider.BattleMapNames.Count > 0)
            {
                MapGroups.Clear();
                for (int iMapName = 0; iMapName < overrider.BattleMapNames.Count; iMapName++)
                {
                    var group = new MasterData_MapGroup()
                    {
                        map_id = overrider.BattleMapNames[iMapName],
                    };
                    MapGroups.Add(group);
                }
            }
        }
		#endif

        if (MapGroups.Count > 0)
        {
            if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.IsLoadFromSave)
            {
                CurrentMapIndex = SimpleSingleton<SaveManager>.GetInstance.GetSavedBattleMapIndex();
                CurrentMapIndex = Mathf.Clamp(CurrentMapIndex, 0, MapGroups.Count - 1);
            }

            var map = MapGroups[CurrentMapIndex];
            string battleMapName = map.map_id;

            StartCoroutine(LoadBattleScene(battleMapName));
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                IsLoaded = true;
                PostMapLoading();
            }
            else
            {
                Debug.LogError("No map group found.");
                ApplicationManager.Reset();
            }
        }
    }

    void PostMapLoading()
    {
        //Add all objects found in the loaded map
        NextMapWarpPoints.AddRange(FindObjectsOfType<NextMapWarpPoint>());
        InterestPoints.AddRange(FindObjectsOfType<InterestPoint>());
        SafeAreas.AddRange(FindObjectsOfType<SafeArea>());
        ObjectiveItems.AddRange(FindObjectsOfType<ItemEffect_ObjectiveItem>());

        currInterestPointIndex = InterestPointDefaultIndex;
    }

    IEnumerator LoadBattleScene(string sceneName)
    {
        IsLoaded = false;

        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);

        if (!string.IsNullOrEmpty(sceneName))
        {
            var battleMapPath = string.Format("{0}{1}/{1}", "BattleScenes/Stages/", sceneName);
            var operation = AssetLoader.AddLevelAsync(battleMapPath);
            yield return operation;
        }

        if (IsOnLastMap)
        {
            var victoryScene = (VictoryMapID <= 0) ?
                DefaultVictoryMapID.ToString() :
                VictoryMapID.ToString();

            var victoryMapPath = string.Format("{0}{1}/{1}", "BattleScenes/VictoryStages/", victoryScene);
            var operation = AssetLoader.AddLevelAsync(victoryMapPath);
            yield return operation;
        }

        if (OnMapLoaded != null)
        {
            OnMapLoaded();
        }

        PostMapLoading();

        MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);

        IsLoaded = true;
    }

    string GetSceneNameForIndex(int index)
    {
        if (index < 0 || index >= MapGroups.Count)
        {
            return string.Empty;
        }

        var map = MapGroups[index];
        var battleMap = map.map_id;

        return battleMap;
    }


    [ContextMenu("Go to next map")]
    public Coroutine GoToNextMap()
    {
        if (!IsOnLastMap && !IsSwitchingMap)
        {
            return StartCoroutine(GoToNextMap_IE());
        }

        return null;
    }

    public void PlayMapBGM()
    {
        if (MapGroups.Count > CurrentMapIndex)
        {
            var map = MapGroups[CurrentMapIndex];
            var bgmID = map.normal_bgm_id;
            if (bgmID > 0)
            {
                SoundManager.PlayBGM(bgmID.ToString(),false);        
            }
        }
    }

    public void StopMapBGM()
    {
        SoundManager.StopBGM();
    }

    #region Implementation
    IEnumerator GoToNextMap_IE()
    {
        IsSwitchingMap = true;

        NextMapWarpPoints.Clear();
        InterestPoints.Clear();
        SafeAreas.Clear();
        ObjectiveItems.Clear();

        if (OnStartMapSwitch != null)
        {
            OnStartMapSwitch();
        }

        yield return SceneManager.UnloadSceneAsync(CurrentMapName);

        CurrentMapIndex++;

        string newSceneName = GetSceneNameForIndex(CurrentMapIndex);
        yield return StartCoroutine(LoadBattleScene(newSceneName));

        if (OnEndMapSwitch != null)
        {
            OnEndMapSwitch();
        }

        IsSwitchingMap = false;
    }

    IGameplayPoint GetClosestPointFromList(List<IGameplayPoint> list, Vector3 position)
    {
        IGameplayPoint closePoint = null;
        float sqrDist = -1;

        for (int iIndex = 0; iIndex < list.Count; iIndex++)
        {
            if (list[iIndex].isActiveAndEnabled)
            {
                var dist = (list[iIndex].LocalTransform.position - position).sqrMagnitude;
                if (sqrDist < 0 || dist < sqrDist)
                {
                    sqrDist = dist;
                    closePoint = list[iIndex];
                }
            }
        }

        return closePoint;
    }

    public IGameplayPoint GetClosestWarpPoint(Vector3 position)
    {
        return GetClosestPointFromList(NextMapWarpPoints, position);
    }

    public IGameplayPoint GetClosestInterestPoint(Vector3 position)
    {
        if (CurrInterestPoint == null || !CurrInterestPoint.gameObject.activeInHierarchy)
        {
			CurrInterestPoint = null;
			while (CurrInterestPoint == null && ( currInterestPointIndex <= InterestPoints.Count))
			{
				CurrInterestPoint = InterestPoints.Find(x => x.Index == currInterestPointIndex);
				if (CurrInterestPoint == null || !CurrInterestPoint.gameObject.activeInHierarchy)
				{
					CurrInterestPoint = null;
					currInterestPointIndex++;
				}
			}
        }

        return CurrInterestPoint;
    }

    public IGameplayPoint GetClosestSafeArea(Vector3 position)
    {
        return GetClosestPointFromList(SafeAreas, position);
    }

    public IGameplayPoint GetClosestObjectiveItem(Vector3 position)
    {
        return GetClosestPointFromList(ObjectiveItems, position);
    }

    #endregion
}
