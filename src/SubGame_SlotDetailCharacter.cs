/*
 * Places the student and teacher models for the lesson panel. Each view call cancels that role's
 * pending load, destroys its old model and starts a coroutine. The coroutine loads the prefab
 * asynchronously, instantiates it, sets its animation and visibility, and moves it to its anchor.
 * Each role's last id and lesson flag are kept, so SetActiveAllModels can cancel loads while
 * hidden and restart them when shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SubGame_SlotDetailCharacter : MonoBehaviour
{
    [HideInInspector]
    public GameObject studentModel;
    [HideInInspector]
    public GameObject teacherModel;

    [SerializeField] public Text characterName;

    [SerializeField] public Transform characterParent;
    [SerializeField] public RectTransform StudentModelPosition_Detail;
    [SerializeField] public RectTransform StudentModelPosition_InLesson;
    [SerializeField] public RectTransform StudentSoloModelPosition_InLesson;
    [SerializeField] public RectTransform TeacherModelPosition_InLesson;
    public GameObject TimeRemainingContainer;

    /// <summary>
    /// Running load for each role, or null when none is pending; the coroutine clears its own
    /// handle when it ends.
    /// </summary>
    private Coroutine createStudent;
    private Coroutine createTeacher;

    private int studentCharacterID;
    private bool studentDuringLesson;
    /// <summary>
    /// Set when hiding cancelled a load, so the next show reloads with the stored id and lesson
    /// flag.
    /// </summary>
    private bool restartStudent;
    private int teacherCharacterID;
    private bool teacherDuringLesson;
    private bool restartTeacher;

    private const string TRIGGER_LessonStudentIdle = "LessonStudentIdle";
    private const string TRIGGER_LessonTeacherIdle = "LessonTeacherIdle";

    private const int UI_LAYER = 5;

    // アニメモデルの状態.
    private bool isModelActive = true;

	public void SetVisibleDuringLessonBG(bool active)
	{
		TimeRemainingContainer.SetActive(active);
	}

    // 生徒モデルの表示処理.
    public void ViewStudentModel(int characterID, bool isDuringLesson)
    {
        if (createStudent != null)
        {
            StopCoroutine(createStudent);
        }

        // Stopping the old load first keeps it from finishing later and overwriting studentModel.
        DestroyStudentModel();

        studentCharacterID = characterID;
        studentDuringLesson = isDuringLesson;
        restartStudent = false;
        createStudent = StartCoroutine( CreateCharacterModel_IE(characterID, true, isDuringLesson ) );
    }

    
    // 先生モデルの表示処理.
    public void ViewTeacherModel(int characterID, bool isDuringLesson)
    {
        if (createTeacher != null)
        {
            StopCoroutine(createTeacher);
        }

        DestroyTeacherModel();

        teacherCharacterID = characterID;
        teacherDuringLesson = isDuringLesson;
        restartTeacher = false;
        createTeacher = StartCoroutine( CreateCharacterModel_IE( characterID, false, isDuringLesson ) );
    }


    // キャラクターのモデルの作成・配置・各状態設定の呼び出し.
    private IEnumerator CreateCharacterModel_IE(int characterID, bool isStudent, bool isDuringLesson)
    {
        GameObject target = (!isStudent)? teacherModel : studentModel;
        if (target != null)
        {
            Destroy(target);
            target = null;
        }

        Models.MasterData_Character masterCharacter = MonoSingleton<WebModelData>.GetInstance.MasterData.Characters.GetCharacterForCharacterID(characterID);
        if (masterCharacter != null)
        {
            // モデルのPrefab名を取得する.
            string modelPrefabName = string.Format( "Models_Characters/{0}/{0}_HomeModel", masterCharacter.default_model_id );
            // Prefabの取得処理を行う.
            AssetBundleLoadAssetOperation<GameObject> operation = AssetLoader.LoadAssetAsync<GameObject>( modelPrefabName );

            // If ViewStudentModel, ViewTeacherModel or SetActiveAllModels stops the coroutine
            // during this wait, nothing is instantiated.
            yield return operation;

            // キャラクターのPrefabを取得する.
            GameObject prefab = operation.GetAsset<GameObject>();
            if ( prefab != null )
            {
                // Prefabからゲームオブジェクトのインスタンスを作成して配置.
                target = Instantiate( prefab );
                target.transform.SetParent( characterParent, false );
                target.gameObject.SetLayerRecursively( UI_LAYER );

                // レッスン中の場合.
                if ( isDuringLesson )
                {
                    // アニメーションステートを切り替える.
                    string animationConditionName = (!isStudent) ? TRIGGER_LessonTeacherIdle : TRIGGER_LessonStudentIdle;
                    // In a lesson, the role's idle trigger fires right after instantiation.
                    target.GetComponent<ModelInfos>().Animator.SetTrigger( animationConditionName );
                }

                // モデルの状態を設定.
                target.SetActive( isModelActive );

                // モデル配置位置を決める.
                if (isStudent)
                {
                    studentModel = target;
                }
                else
                {
                    teacherModel = target;
                }
                // Called for either role, so a student loaded before the teacher first takes the
                // solo spot and moves beside the teacher once that load ends.
                UpdateCharacterModelPosition(isDuringLesson);
            }
        }

        // Clearing the handle when the coroutine ends, loaded or not, tells SetActiveAllModels
        // that no load is pending.
        if (isStudent)
        {
            createStudent = null;
        }
        else
        {
            createTeacher = null;
        }
    }

    // レッスン前後に応じてキャラクターのモデルを移動させる.
    public void UpdateCharacterModelPosition(bool isDuringLesson)
    {
        // 生徒オブジェクトがある場合.
        if ( studentModel != null )
        {
            // 配置する親のオブジェクトを決める.
            var parentObject = ( !isDuringLesson ) ? StudentModelPosition_Detail : StudentModelPosition_InLesson;
            // 生徒１人の場合は位置を変える.
            if ( isDuringLesson && ( teacherModel == null ) )
            {
                // Student anchor: the detail spot outside a lesson, the in-lesson spot beside a
                // teacher, or the solo spot while there is no teacher model.
                parentObject = StudentSoloModelPosition_InLesson;
            }

            studentModel.transform.SetParent( parentObject, false );
        }

        // 生徒オブジェクトと先生オブジェクトがある場合.
        if ( teacherModel != null )
        {
            // The teacher has one anchor, whatever isDuringLesson is.
            teacherModel.transform.SetParent( TeacherModelPosition_InLesson, false );
        }

    }


    public void DestroyStudentModel()
    {
        if (studentModel != null)
        {
            Destroy(studentModel);
            studentModel = null;
        }
    }

    public void DestroyTeacherModel()
    {
        if (teacherModel != null)
        {
            Destroy(teacherModel);
            teacherModel = null;
        }
    }

    public void DestroyAllModels()
    {
        DestroyStudentModel();
        DestroyTeacherModel();
    }

    public void SetActiveAllModels(bool active)
    {
        // 状態をセットする.
        isModelActive = active;

        // Hiding also cancels pending loads so that no model appears while hidden; showing starts
        // them again.
        if (createStudent != null && !active)
        {
            StopCoroutine(createStudent);
            createStudent = null;
            restartStudent = true;
        }
        if (restartStudent && active)
        {
            restartStudent = false;
            ViewStudentModel(studentCharacterID, studentDuringLesson);
        }
        if ( studentModel != null )
        {
            studentModel.SetActive( active );

            // While a lesson runs, the idle trigger fires again each time the model is shown.
            if ( SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.IsDuringLesson() )
            {
                if ( active )
                {
                    studentModel.GetComponent<ModelInfos>().Animator.SetTrigger( TRIGGER_LessonStudentIdle );
                }
            }
        }

        if (createTeacher != null && !active)
        {
            StopCoroutine(createTeacher);
            createTeacher = null;
            restartTeacher = true;
        }
        if (restartTeacher && active)
        {
            restartTeacher = false;
            ViewTeacherModel(teacherCharacterID, teacherDuringLesson);
        }
        if ( teacherModel != null )
        {
            teacherModel.SetActive( active );

            if ( SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.IsDuringLesson() )
            {
                if ( active )
                {
                    teacherModel.GetComponent<ModelInfos>().Animator.SetTrigger( TRIGGER_LessonTeacherIdle );
                }
            }

        }
    }

}
