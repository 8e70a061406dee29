// Stand-in for Unity's UnityEngine.KeyCode (engine not available here): Unity's key names and values
// (joystick buttons left out).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        BackQuote = 96,
        A = 97,
        D = 100,
        E = 101,
        F = 102,
        H = 104,
        M = 109,
        Q = 113,
        R = 114,
        S = 115,
        W = 119,
        X = 120,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
