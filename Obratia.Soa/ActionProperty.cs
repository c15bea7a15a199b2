/*
 * Static predicates that classify an ActionBehavior by how it handles content; each one tests the
 * value against one or two named behaviors and gives the opposite answer for every other behavior.
 */
namespace Obratia.Soa
{
    public class ActionProperty
    {
        public static bool OriginatesContent(ActionBehavior behavior)
        {
            if (behavior == ActionBehavior.Produce)
                return true;
            return (false);
        }
        public static bool ProvidesContent(ActionBehavior behavior)
        {
            if (behavior == ActionBehavior.Consume)
                return false;
            return true;
        }
        public static bool ProducesContent(ActionBehavior behavior)
        {
            if (behavior == ActionBehavior.Modify)
                return false;
            if (behavior == ActionBehavior.Consume)
                return false;
            return true;
        }
        public static bool ReceivesContent(ActionBehavior behavior)
        {
            if (behavior == ActionBehavior.Produce)
                return false;
            return true;
        }
        /// <summary>
        /// Both branches return false, so the result is false for every behavior.
        /// </summary>
        public static bool IntegratesContent(ActionBehavior behavior)
        {
            if (behavior == ActionBehavior.Produce)
                return false;
            return false;                             // Integration is not yet supported.
        }
    }
}
