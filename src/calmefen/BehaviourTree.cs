/*
 * A small behaviour tree read from a JSON description. Each node names an ITreeProcess class and
 * lists its children:
 *     { "name": "root", "children": [
 *         { "name": "wait move", "process": "WaitInputMoveProcess", "children": [
 *             { "process": "MoveUpProcess" }, { "process": "MoveDownProcess" } ] } ] }
 * The root tree steps once a frame (a GameEntry coroutine). A step runs the children of the
 * current node in order; the first whose process returns true becomes the current node, and when
 * that node has no children the pass is over (as if DoneAllProcess was called). A node with no
 * process passes at once. Parameters, set from outside and read by the processes, live in the
 * root; DoneAllProcess clears them and starts again from the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;
using calmefen.Base;

namespace calmefen
{
    public interface ITreeProcess
    {
        /// <summary>
        /// True when this step of the tree is done, so the tree can go on to its children.
        /// </summary>
        bool Process(BehaviourTree tree);
    }

    public class BehaviourTree
    {
        public string name = string.Empty;
        internal ITreeProcess _process;
        internal readonly List<BehaviourTree> _children = new List<BehaviourTree>();
        internal BehaviourRootTree _root;

        public void SetParameter(object key, object value)
        {
            _root._parameters[key] = value;
        }

        public bool HasParameter(object key)
        {
            return _root._parameters.ContainsKey(key);
        }

        /// <summary>
        /// Null when the parameter has not been set.
        /// </summary>
        public object GetParameter(object key)
        {
            object value;
            return _root._parameters.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Ends the running pass: the parameters are cleared and the next step starts at the root.
        /// </summary>
        public void DoneAllProcess()
        {
            _root.Restart();
        }

        /// <summary>
        /// Logs the node and everything below it, one line a node, indented by depth.
        /// </summary>
        public void PrintAllChildren()
        {
            var text = new StringBuilder();
            Print(text, 0);
            Debug.Log(text.ToString().TrimEnd('\n'));
        }

        void Print(StringBuilder text, int depth)
        {
            text.Append(' ', depth * 2).Append(name);
            if (_process != null)
            {
                text.Append(" (").Append(_process.GetType().Name).Append(')');
            }
            text.Append('\n');
            foreach (BehaviourTree child in _children)
            {
                child.Print(text, depth + 1);
            }
        }

        protected static BehaviourTree Parse(JsonElement json, BehaviourRootTree root)
        {
            var node = new BehaviourTree();
            node._root = root;
            node.Read(json);
            return node;
        }

        protected void Read(JsonElement json)
        {
            JsonElement value;
            if (json.TryGetProperty("name", out value))
            {
                name = value.GetString();
            }
            if (json.TryGetProperty("process", out value) && value.ValueKind == JsonValueKind.String)
            {
                _process = CreateProcess(value.GetString());
                if (string.IsNullOrEmpty(name))
                {
                    name = value.GetString();
                }
            }
            if (json.TryGetProperty("children", out value))
            {
                foreach (JsonElement child in value.EnumerateArray())
                {
                    _children.Add(Parse(child, _root));
                }
            }
        }

        static readonly Dictionary<string, Type> _processTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Finds the ITreeProcess class by full or short name in the loaded assemblies.
        /// </summary>
        static ITreeProcess CreateProcess(string typeName)
        {
            Type type;
            if (!_processTypes.TryGetValue(typeName, out type))
            {
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type t in TypesOf(assembly))
                    {
                        if ((t.FullName == typeName || t.Name == typeName) && typeof(ITreeProcess).IsAssignableFrom(t) && !t.IsAbstract)
                        {
                            type = t;
                            break;
                        }
                    }
                    if (type != null)
                    {
                        break;
                    }
                }
                if (type == null)
                {
                    throw new FormatException("unknown tree process: " + typeName);
                }
                _processTypes[typeName] = type;
            }
            return (ITreeProcess)Activator.CreateInstance(type);
        }

        static Type[] TypesOf(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }
    }

    public class BehaviourRootTree : BehaviourTree
    {
        internal readonly Dictionary<object, object> _parameters = new Dictionary<object, object>();
        BehaviourTree _current;
        int _passCount;
        bool _running;

        public BehaviourRootTree()
        {
            _root = this;
            name = "root";
        }

        /// <summary>
        /// Replaces the nodes with those of the JSON file, clears the parameters and starts stepping
        /// (once a frame) if it was not already. Returns this tree. A file that cannot be read
        /// leaves the tree empty and logs the error.
        /// </summary>
        public BehaviourRootTree LoadFromJsonPath(string path)
        {
            _children.Clear();
            _process = null;
            name = "root";
            Restart();
            try
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    Read(document.RootElement);
                }
            }
            catch (Exception e)
            {
                _children.Clear();
                Debug.LogError("BehaviourRootTree: cannot load " + path + ": " + e.Message);
            }
            if (!_running)
            {
                _running = true;
                GameEntry.StartRoutine(Run());
            }
            return this;
        }

        internal void Restart()
        {
            _current = null;
            _parameters.Clear();
            _passCount++;
        }

        IEnumerator Run()
        {
            while (true)
            {
                Step();
                yield return null;
            }
        }

        void Step()
        {
            BehaviourTree current = _current ?? this;
            int pass = _passCount;
            foreach (BehaviourTree child in current._children.ToArray())
            {
                bool done = child._process == null || child._process.Process(child);
                if (pass != _passCount)
                {
                    return;
                }
                if (!done)
                {
                    continue;
                }
                if (child._children.Count == 0)
                {
                    Restart();
                }
                else
                {
                    _current = child;
                }
                return;
            }
        }
    }
}
