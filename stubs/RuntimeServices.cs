// Stand-in for Boo's runtime (Boo.Lang.Runtime, used by scripts decompiled from Boo/UnityScript): the two operators
// the older kit calls, equality and addition, as Boo evaluates them.
namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static bool EqualityOperator(object lhs, object rhs) => lhs == null ? rhs == null : lhs.Equals(rhs);

        // Boo adds strings by joining them; numbers are not added by these scripts.
        public static object op_Addition(object lhs, object rhs) => string.Concat(lhs, rhs);
    }
}
