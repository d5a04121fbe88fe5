/*
 * Base locator keeping one lazily built, thread-safe singleton per type. Subclasses register them
 * in DefineServices, which the constructor calls.
 */
using System;
using System.Collections.Concurrent;

namespace XCalendarApp.Common.DependencyServices
{
    public abstract class XDependencyServiceBase : IXDependencyService
    {
        public XDependencyServiceBase()
        {
            // Runs before the subclass constructor body, so subclass fields assigned there are
            // still unset inside DefineServices.
            DefineServices();
        }

        protected abstract void DefineServices();

        private ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        public void AddSingleton<I>(Func<I> creator)
          where I : class
        {
            // Registering a type again replaces its factory; the value is built on first Get.
            services.AddOrUpdate(typeof(I), new Lazy<I>(creator, true), (t, creatorNew) => new Lazy<I>(creator, true));
        }

        public I Get<I>() where I : class
        {
            if (!services.ContainsKey(typeof(I)))
            {
                throw new NotSupportedException("DependencyService not supported: " + typeof(I).ToString());
            }

            return (services[typeof(I)] as Lazy<I>).Value;
        }
    }
}
