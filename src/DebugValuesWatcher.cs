/*
 * Provides a debug-build-only panel that lists named buttons and editable watched values,
 * registered from elsewhere through the static AddAction and AddDebugValue calls. Both calls reach
 * the live panel through DebugMenu.Instance.ValuesWatcher and append to its lists, and they do
 * nothing in non-debug builds or when that watcher is null. Each GUI pass drops dead entries and
 * draws one button per action. It then looks up each value's runtime type in a static table, which
 * picks the routine that draws the value and writes edits back through its DebugPointer. OnUpdate
 * turns a one-finger vertical drag into scrolling of the same scroll position the GUI pass uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq.Expressions;

public class DebugValuesWatcher : ADebugWatcher
{
    //--------------------------------------------
    private const float ValueNameWidth = 60f;
    /// <summary>
    /// The minus and plus buttons are fixed at 50 by 50, while action buttons use ButtonHeight only
    /// as a minimum height.
    /// </summary>
    private const float ButtonWidth = 50f;
    private const float ButtonHeight = 50f;
    //--------------------------------------------
    private static readonly Dictionary<Type, DisplayFunc> PairTypeDisplayFunc;
    //--------------------------------------------
    private readonly List<DebugPointerDisplayer> DebugPointers = new List<DebugPointerDisplayer>();
    private readonly List<ActionDisplayer> ActionDisplayers = new List<ActionDisplayer>();
    //--------------------------------------------
    private Vector2 scrollPos = Vector2.zero;

    //--------------------------------------------
    public override string Title
    {
        get { return "DEBUG VALUES"; }
    }

    //--------------------------------------------

    static DebugValuesWatcher()
    {
        PairTypeDisplayFunc = new Dictionary<Type, DisplayFunc>();
        PairTypeDisplayFunc.Add(typeof(Int32), DisplayInt);
        PairTypeDisplayFunc.Add(typeof(Boolean), DisplayBool);
        // The method group resolves to the one-argument DisplayFloat overload, the only one
        // matching DisplayFunc; the three-argument overload serves DisplayVector3's rows.
        PairTypeDisplayFunc.Add(typeof(Single), DisplayFloat);
        PairTypeDisplayFunc.Add(typeof(Vector3), DisplayVector3);
    }
    
    //--------------------------------------------

    private delegate void DisplayFunc(DebugPointerDisplayer displayer);

    //--------------------------------------------

    public class DebugPointerDisplayer
    {
        public DebugPointer Pointer;
        public string Name = string.Empty;
        /// <summary>
        /// Step is the amount one press of minus or plus changes the value by. DisplayInt truncates
        /// it to an int first, so a step of 2.7 moves an int by 2 and a step of 0.5 leaves it
        /// unchanged.
        /// </summary>
        public float Step = 1f;
    }

    //--------------------------------------------

    public class ActionDisplayer
    {
        public Action Action;
        /// <summary>
        /// Used as the button caption drawn by DisplayAction.
        /// </summary>
        public string Name = string.Empty;
    }
    
    //--------------------------------------------

    public static DebugPointerDisplayer CreateDebugPointerDisplayer<TParent, TType>(
        object parentInstance, 
        Expression<Func<TParent, TType>> propertyExpression, 
        float step)
        where TType : struct
    {
        // Returns null outside debug builds, so callers must null-check the result, as
        // AddDebugValue does.
        if (!UnityEngine.Debug.isDebugBuild)
            return null;

        DebugPointerDisplayer displayer = new DebugPointerDisplayer();
        DebugPointer pointer = new DebugPointer();
        // parentInstance is typed as object, so nothing here checks that it is a TParent.
        pointer.InitValue(parentInstance, propertyExpression);
        displayer.Pointer = pointer;
        displayer.Step = step;
        return displayer;
    }
    
    //--------------------------------------------

    public static void AddAction(Action action, string name)
    {
        if (!UnityEngine.Debug.isDebugBuild)
            return;

        // Requires DebugMenu.Instance to exist; a null watcher on it makes the call a no-op.
        DebugValuesWatcher watcherReference = DebugMenu.Instance.ValuesWatcher;

        if (watcherReference == null)
            return;

        // A null action is still stored here; it is removed at the next GUI pass before any button
        // is drawn.
        ActionDisplayer toAdd = new ActionDisplayer();
        toAdd.Action = action;
        toAdd.Name = name;
        watcherReference.ActionDisplayers.Add(toAdd);

    }

    //--------------------------------------------

    public static void AddDebugValue<TParent, TType>(
        object parentInstance,  
        Expression<Func<TParent, TType>> propertyExpression, 
        float step)
        where TType : struct
    {
        if (!UnityEngine.Debug.isDebugBuild)
            return;

        DebugValuesWatcher watcherReference = DebugMenu.Instance.ValuesWatcher;

        if (watcherReference == null)
            return;

        // The null check mirrors CreateDebugPointerDisplayer's own debug-build guard, so no null
        // entry reaches the list.
        DebugPointerDisplayer displayer = CreateDebugPointerDisplayer(parentInstance, propertyExpression, step);

        if(displayer != null)
            watcherReference.DebugPointers.Add(displayer);
    }

    //--------------------------------------------

    protected override void OnDisplayGUI()
    {
        // The returned position is stored so that both GUI scrolling and OnUpdate's touch drags
        // persist across passes.
        this.scrollPos = UnityEngine.GUILayout.BeginScrollView(this.scrollPos);

        // Drops actions with no delegate or a destroyed target before drawing; static methods have
        // no target and are kept. The "null" string check catches destroyed Unity objects, whose ToString
        // returns "null" while the reference itself is still set.
        ActionDisplayers.RemoveAll(x => x.Action == null || (x.Action.Target != null && x.Action.Target.ToString() == "null"));

        // An index loop re-reads Count on every step, so an action that registers another action
        // while running does not break the loop; a foreach over the list would throw instead.
        for (int i = 0; i < ActionDisplayers.Count; ++i)
            DisplayAction(ActionDisplayers[i]);

        // Entries whose pointer reports it is no longer alive are dropped before drawing, so no
        // display routine reads a dead pointer.
        DebugPointers.RemoveAll(x => !x.Pointer.IsAlive);

        foreach (var item in DebugPointers)
            DisplayPointer(item);
        
        GUILayout.EndScrollView();
    }

    //--------------------------------------------

    protected override void OnUpdate()
    {
        // Only a single-finger drag scrolls, and two or more touches leave the position alone.
        // Moving the finger up gives a positive deltaPosition.y, which raises scrollPos.y.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];

            if (touch.phase == TouchPhase.Moved)
            {
                scrollPos.y += touch.deltaPosition.y;
            }
        }
    }

    //--------------------------------------------

    private static void DisplayAction(ActionDisplayer actionDisp)
    {
        // The button is drawn for every entry on every pass, and its delegate runs only on the
        // pass in which it is clicked.
        if (GUILayout.Button(actionDisp.Name, GUILayout.MinHeight(ButtonHeight)))
        {
            if (actionDisp.Action != null)
                actionDisp.Action();
        }
    }

    //--------------------------------------------

    private static void DisplayFloat(string name, ref float currValue, float step)
    {
        // Draws part of a row for a plain float passed by reference; the caller owns the
        // horizontal group and sees the one-step change through ref. N1 shows one decimal, so 3.14
        // reads as 3.1 while the stored value keeps full precision.
        GUILayout.Label(name + " : ");
        GUILayout.Label(currValue.ToString("N1"));
        if (GUILayout.Button("-", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight)))
        {
            currValue -= step;
        }

        if (GUILayout.Button("+", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight)))
        {
            currValue += step;
        }
    }

    //--------------------------------------------

    private static void DisplayInt(DebugPointerDisplayer pointerDisplayer)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(pointerDisplayer.Pointer.ValueName + " : ");
        GUILayout.Label(((int)(pointerDisplayer.Pointer.Value)).ToString());
        if (GUILayout.Button("-", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight)))
        {
            // Each press writes back the old value minus or plus the truncated step; for example,
            // value 10 with step 2.7 becomes 8 or 12.
            pointerDisplayer.Pointer.Value = (int)pointerDisplayer.Pointer.Value - (int)pointerDisplayer.Step;
        }

        if (GUILayout.Button("+", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight)))
        {
            pointerDisplayer.Pointer.Value = (int)pointerDisplayer.Pointer.Value + (int)pointerDisplayer.Step;
        }

        GUILayout.EndHorizontal();
    }

    //--------------------------------------------

    private static void DisplayFloat(DebugPointerDisplayer pointerDisplayer)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(pointerDisplayer.Pointer.ValueName + " : ");
        // The label is rounded to one decimal, so a step smaller than 0.1 can leave it unchanged
        // after a press; for example, 1.00 and 1.02 both show 1.0.
        GUILayout.Label(((float)(pointerDisplayer.Pointer.Value)).ToString("N1"));
        if (GUILayout.Button("-", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight)))
        {
            pointerDisplayer.Pointer.Value = (float)pointerDisplayer.Pointer.Value - (float)pointerDisplayer.Step;
        }

        if (GUILayout.Button("+", GUILayout.MinWidth(ButtonWidth), GUILayout.MaxWidth(ButtonWidth), GUILayout.MinHeight(ButtonHeight), GUILayout.MaxHeight(ButtonHeight)))
        {
            pointerDisplayer.Pointer.Value = (float)pointerDisplayer.Pointer.Value + (float)pointerDisplayer.Step;
        }

        GUILayout.EndHorizontal();
    }

    //--------------------------------------------

    private static void DisplayBool(DebugPointerDisplayer pointerDisplayer)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(pointerDisplayer.Pointer.ValueName + " : ");
        // The toggle's result is assigned on every pass, whether or not it changed, and the
        // caption is the current value's text, such as True or False.
        pointerDisplayer.Pointer.Value = GUILayout.Toggle((Boolean)pointerDisplayer.Pointer.Value, pointerDisplayer.Pointer.Value.ToString());

        GUILayout.EndHorizontal();
    }
    
    //--------------------------------------------

    private static void DisplayVector3(DebugPointerDisplayer pointerDisplayer)
    {
        // The name label sits outside any horizontal group, so it takes its own line above the X,
        // Y and Z rows.
        GUILayout.Label(pointerDisplayer.Pointer.ValueName + " : ");
        // The components are copied into locals because DisplayFloat edits through ref, and the
        // result of a cast is not a variable that can be passed by ref.
        Single x = ((Vector3)pointerDisplayer.Pointer.Value).x;
        Single y = ((Vector3)pointerDisplayer.Pointer.Value).y;
        Single z = ((Vector3)pointerDisplayer.Pointer.Value).z;
        GUILayout.BeginHorizontal();
        DisplayFloat("X", ref x, pointerDisplayer.Step);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        DisplayFloat("Y", ref y, pointerDisplayer.Step);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        DisplayFloat("Z", ref z, pointerDisplayer.Step);
        GUILayout.EndHorizontal();

        // A fresh Vector3 is written back on every pass, even when no button was pressed.
        pointerDisplayer.Pointer.Value = new Vector3(x, y, z);
    }

    //--------------------------------------------

    private static void DisplayPointer(DebugPointerDisplayer pointerDisplayer)
    {
        Type valueType = pointerDisplayer.Pointer.ValueType;

        // A type missing from the table draws nothing rather than throwing.
        if (PairTypeDisplayFunc.ContainsKey(valueType))
            PairTypeDisplayFunc[valueType].Invoke(pointerDisplayer);
    }
}
