// Stand-in for DryIoc's static Registrator and Resolver classes: the generic register/resolve
// forms the app calls, as extension methods and as plain static calls.
namespace DryIoc
{
    public static class Registrator
    {
        public static void RegisterInstance<TService>(this IRegistrator registrator, TService instance,
            IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed)
        {
            registrator.RegisterInstance(typeof(TService), instance, ifAlreadyRegistered);
        }

        public static void Register<TService, TImplementation>(this IRegistrator registrator, IReuse reuse = null,
            IfAlreadyRegistered ifAlreadyRegistered = IfAlreadyRegistered.AppendNotKeyed)
            where TImplementation : TService
        {
            registrator.Register(typeof(TService), typeof(TImplementation), reuse, ifAlreadyRegistered);
        }

        public static bool IsRegistered<TService>(this IRegistrator registrator) => registrator.IsRegistered(typeof(TService));

        public static void Unregister<TService>(this IRegistrator registrator) => registrator.Unregister(typeof(TService));
    }

    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            (TService)resolver.Resolve(typeof(TService), ifUnresolved, null);
    }
}
