namespace Jab
{
    [System.AttributeUsage(
        System.AttributeTargets.Class,
        AllowMultiple = false,
        Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Jab", null)]
    class ServiceProviderAttribute : System.Attribute
    {
        public System.Type[] RootServices { get; set; }
    }

    [System.AttributeUsage(
        System.AttributeTargets.Class|System.AttributeTargets.Interface,
        AllowMultiple = false,
        Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Jab", null)]
    class ServiceProviderModuleAttribute : System.Attribute
    {
    }

    [System.AttributeUsage(
        System.AttributeTargets.Class|System.AttributeTargets.Interface,
        AllowMultiple = true,
        Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Jab", null)]
    class ImportAttribute : System.Attribute
    {
        public ImportAttribute(System.Type moduleType)
        {
            ModuleType = moduleType;
        }

        public System.Type ModuleType { get; }
    }

    [System.AttributeUsage(
        System.AttributeTargets.Class|System.AttributeTargets.Interface,
        AllowMultiple = true,
        Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Jab", null)]
    class SingletonAttribute : System.Attribute
    {
        public SingletonAttribute(System.Type serviceType)
        {
            ServiceType = serviceType;
        }

        public SingletonAttribute(System.Type serviceType, System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }

        public System.Type ServiceType { get; }
        public string Name { get; set; }
        public System.Type ImplementationType { get; }
        public string Instance { get; set; }
        public string Factory { get; set; }
    }

    [System.AttributeUsage(
        System.AttributeTargets.Class|System.AttributeTargets.Interface,
        AllowMultiple = true,
        Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Jab", null)]
    class TransientAttribute : System.Attribute
    {
        public TransientAttribute(System.Type serviceType)
        {
            ServiceType = serviceType;
        }

        public TransientAttribute(System.Type serviceType, System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }

        public System.Type ServiceType { get; }
        public string Name { get; set; }
        public System.Type ImplementationType { get; }
        public string Factory { get; set; }
    }

    [System.AttributeUsage(
        System.AttributeTargets.Class|System.AttributeTargets.Interface,
        AllowMultiple = true,
        Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Jab", null)]
    class ScopedAttribute : System.Attribute
    {
        public ScopedAttribute(System.Type serviceType)
        {
            ServiceType = serviceType;
        }

        public ScopedAttribute(System.Type serviceType, System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }

        public System.Type ServiceType { get; }
        public string Name { get; set; }
        public System.Type ImplementationType { get; }
        public string Factory { get; set; }
    }

    [System.AttributeUsage(
        System.AttributeTargets.Parameter,
        AllowMultiple = false,
        Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Jab", null)]
    class FromNamedServicesAttribute : System.Attribute
    {
        public FromNamedServicesAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Jab", null)]
    static class JabHelpers
    {
        public static System.InvalidOperationException CreateServiceNotFoundException<T>(string name = null)
            => CreateServiceNotFoundException(typeof(T), name);

        public static System.InvalidOperationException CreateServiceNotFoundException(System.Type type, string name = null)
            => name == null
                ? new System.InvalidOperationException($"Service with type {type} not registered")
                : new System.InvalidOperationException($"Service with type {type} and name {name} not registered");
    }
}
