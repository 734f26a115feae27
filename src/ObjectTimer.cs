/*
 * A System.Timers.Timer that also carries the object it runs for, given at construction, and a
 * second linked object that callers set.
 */
namespace ProTitration
{
    public class ObjectTimer : System.Timers.Timer
    {
        public object runningObject = null;
        public object linkedObject = null;

        public ObjectTimer
            (
            double interval,
            object runningObject
            )
            : base(interval)
        {
            this.runningObject = runningObject;
        }

    }// end of class ObjectTimer
}// end of namespace
