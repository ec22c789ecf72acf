/*
 * Extension methods run a delegate inside a try/catch so that any exception is logged and not
 * thrown on to the caller. Each overload passes its arguments straight to the delegate. On
 * failure, every overload sends only the exception's stack trace to Log.ErrorMessage. Action
 * overloads then just return, and Func overloads return default.
 */
using System;
using TaleWorlds.MountAndBlade;


namespace BloodLust.helpers
{
    public static class ExceptionUtil
    {
        public static void CatchException(this Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Only the stack trace is logged, not the exception's message or type, so the log
                // entry shows where the failure happened but not what it was.
                Log.ErrorMessage(e.StackTrace);
            }
        }

        /// <summary>
        /// Called as extension syntax, e.g. handler.CatchException(value), which runs
        /// handler(value) under the same catch-and-log rule.
        /// </summary>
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
                // default(T) is null for reference types and zero or false for value types, so a
                // caller cannot tell a failed call from one that really returned that value.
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
        /// Overload for a five-argument Action; its last three parameters are taken with in, so
        /// this method cannot reassign them before handing them to the action.
        /// </summary>
        public static void CatchException(
            this Action<Agent, Agent, MissionWeapon, Blow, AttackCollisionData> action,
            Agent affectedAgent,
            Agent affectorAgent,
            in MissionWeapon affectorWeapon,
            in Blow blow,
            in AttackCollisionData attackCollisionData
        )
        {
            try
            {
                action(affectedAgent, affectorAgent, affectorWeapon, blow, attackCollisionData);
            }
            catch (Exception e)
            {
                // The exception is swallowed here as in the other overloads, so the caller carries
                // on as if the action had completed.
                Log.ErrorMessage(e.StackTrace);
            }
        }
    }
}
