/*
 * Drives a behaviour tree loaded from a JSON file under the Resources folder. Update turns held
 * arrow keys and a space release into tree parameters, and the process classes read them back when
 * the tree runs them. The wait steps check that a parameter exists, the move steps log when the
 * stored direction matches their own, and the jump step logs, then ends all processes after a
 * delay. The Load button swaps in a freshly loaded tree.
 */
using UnityEngine;
using calmefen;
using calmefen.Base;

public class TestBehaviourTree : MonoBehaviour
{
    BehaviourRootTree _rootTree = new BehaviourRootTree();

    void Start()
    {
        // The returned tree is not kept here; the field keeps the instance created at
        // construction.
        _rootTree.LoadFromJsonPath(Application.dataPath + "/Resources/TestBehaviourTree.json");
    }

    void Update()
    {
        // Held keys are checked every frame in the order Up, Down, Left, Right, so with several
        // held each one calls SetParameter in turn.
        if(Input.GetKey(KeyCode.UpArrow))
        {
            _rootTree.SetParameter(TestTreeParameters.InputMove, InputMoveParam.Up);   
        }
        if(Input.GetKey(KeyCode.DownArrow))
        {
            _rootTree.SetParameter(TestTreeParameters.InputMove, InputMoveParam.Down);    
        }
        if(Input.GetKey(KeyCode.LeftArrow))
        {
            _rootTree.SetParameter(TestTreeParameters.InputMove, InputMoveParam.Left);
        }
        if(Input.GetKey(KeyCode.RightArrow))
        {
            _rootTree.SetParameter(TestTreeParameters.InputMove, InputMoveParam.Right);
        }
        // GetKeyUp fires once per release, and each release stores a new InputJumpParam whose
        // isJumping starts false.
        if(Input.GetKeyUp(KeyCode.Space))
        {
            _rootTree.SetParameter(TestTreeParameters.HeroState, new InputJumpParam(){ jumpState = "jump end"});
        }
    }

    void OnGUI()
    {
        float width = 160;
        float height = 30;
        // The base size is scaled by four, giving a 640 by 120 button.
        width *= 4;
        height *= 4;
        if(GUILayout.Button("Load", GUILayout.Width(width), GUILayout.Height(height)))
        {
            // The field is replaced by the returned tree, so later Update calls set parameters on
            // it.
            _rootTree = _rootTree.LoadFromJsonPath(Application.dataPath + "/Resources/TestBehaviourTree.json");
            _rootTree.PrintAllChildren();
        }
    }
}

public class InputJumpParam
{
    public bool isJumping = false;
    public string jumpState = string.Empty;
}

public class WaitInputMoveProcess : ITreeProcess
{
    public bool Process(BehaviourTree tree)
    {
        return tree.HasParameter(TestTreeParameters.InputMove);
    }
}

public class MoveUpProcess : ITreeProcess
{
    public bool Process(BehaviourTree tree)
    {
        if((InputMoveParam)tree.GetParameter(TestTreeParameters.InputMove) == InputMoveParam.Up)
        {
            Debug.Log("move up");
            return true;
        }
        return false;
    }
}

public class MoveDownProcess : ITreeProcess
{
    public bool Process(BehaviourTree tree)
    {
        if((InputMoveParam)tree.GetParameter(TestTreeParameters.InputMove) == InputMoveParam.Down)
        {
            Debug.Log("move down");
            return true;
        }
        return false;
    }
}

public class MoveLeftProcess : ITreeProcess
{
    public bool Process(BehaviourTree tree)
    {
        if((InputMoveParam)tree.GetParameter(TestTreeParameters.InputMove) == InputMoveParam.Left)
        {
            Debug.Log("move left");
            return true;
        }
        return false;
    }
}

public class MoveRightProcess : ITreeProcess
{
    public bool Process(BehaviourTree tree)
    {
        if((InputMoveParam)tree.GetParameter(TestTreeParameters.InputMove) == InputMoveParam.Right)
        {
            Debug.Log("move right");
            return true;
        }
        return false;
    }
}

public class WaitInputJumpProcess : ITreeProcess
{
    public bool Process(BehaviourTree tree)
    {
        return tree.HasParameter(TestTreeParameters.HeroState);
    }
}

public class JumpingProcess : ITreeProcess
{
    public bool Process(BehaviourTree tree)
    {
        var info = (InputJumpParam)tree.GetParameter(TestTreeParameters.HeroState);
        Debug.Log("jumping...");
        // The flag keeps repeated runs from scheduling another callback while one is pending; the
        // callback clears it after 0.5 and calls DoneAllProcess.
        if(!info.isJumping)
        {
            info.isJumping = true;
            InvokeS.Run(() => {
                Debug.Log(info.jumpState);
                info.isJumping = false;
                tree.DoneAllProcess();
            }, .5f);
        }
        
        // Always false; completion is signalled only through the delayed callback.
        return false;
    }
}
