// Stands in for Mono.Android's Android.App.Service: a component context with OnCreate/OnDestroy.
using Android.Content;

namespace Android.App
{
    public abstract class Service : ContextWrapper
    {
        protected Service() { }

        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void OnCreate() { }

        public virtual void OnDestroy() { }
    }
}
