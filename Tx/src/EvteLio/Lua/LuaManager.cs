using MoonSharp.Interpreter;

namespace EvteLio.Lua
{
    /// <summary>
    /// Runs the triggers' Lua in one shared state, so globals set by one script are seen by the
    /// next.
    /// </summary>
    public class LuaManager
    {
        private static LuaManager _instance;
        private Script script = new Script();

        public static LuaManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LuaManager();
                return _instance;
            }
        }

        /// <summary>
        /// Runs the locals and the condition as one chunk; only a returned Lua true passes.
        /// </summary>
        public bool RunCondition(string locals, string condition)
        {
            DynValue result = script.DoString(locals + "\n" + condition);
            return result.Type == DataType.Boolean && result.Boolean;
        }

        public void RunScript(string code)
        {
            script.DoString(code);
        }
    }
}
