/*
 * Extension methods that run an Action or Func delegate with zero to three arguments, or with the
 * agent-hit signature. Any exception is caught and its stack trace is logged instead of
 * propagating. Func versions return default(TResult) on failure, so callers get null for reference
 * types and zero or false for value types.
 */
using System;
using TaleWorlds.MountAndBlade;

namespace BloodLust.helpers
{
    public static class ExceptionUtil
    {
        /// <summary>
        /// Only the stack trace is logged, not the exception type or message, and the exception is
        /// swallowed.
        /// </summary>
        public static void CatchException(this Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
            }
        }

        public static void CatchException<T>(this Action<T> action, T args)
        {
            try
            {
                action(args);
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
            }
        }

        public static void CatchException<T1, T2>(this Action<T1, T2> action, T1 args1, T2 args2)
        {
            try
            {
                action(args1, args2);
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
            }
        }

        public static void CatchException<T1, T2, T3>(this Action<T1, T2, T3> action, T1 args1, T2 args2, T3 args3)
        {
            try
            {
                action(args1, args2, args3);
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
            }
        }

        public static T CatchException<T>(this Func<T> function)
        {
            try
            {
                return function();
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
                // Returns default(T), so a caller cannot tell a failure apart from a real null or
                // zero result.
                return default;
            }
        }

        public static TResult CatchException<T1, TResult>(this Func<T1, TResult> function, T1 arg1)
        {
            try
            {
                return function(arg1);
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
                return default;
            }
        }

        public static TResult CatchException<T1, T2, TResult>(this Func<T1, T2, TResult> function, T1 arg1, T2 arg2)
        {
            try
            {
                return function(arg1, arg2);
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
                return default;
            }
        }

        public static TResult CatchException<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> function, T1 arg1,
            T2 arg2, T3 arg3)
        {
            try
            {
                return function(arg1, arg2, arg3);
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
                return default;
            }
        }

        /// <summary>
        /// Takes the weapon, blow and collision data as in parameters, which pass them by readonly
        /// reference, and forwards them to an action whose parameters are ordinary by-value ones.
        /// </summary>
        public static void CatchException(this Action<Agent, Agent, MissionWeapon, Blow, AttackCollisionData> action,
            Agent affectedAgent, Agent affectorAgent,
            in MissionWeapon affectorWeapon, in Blow blow,
            in AttackCollisionData attackCollisionData)
        {
            try
            {
                action(affectedAgent, affectorAgent, affectorWeapon, blow, attackCollisionData);
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.StackTrace);
            }
        }
    }
}
