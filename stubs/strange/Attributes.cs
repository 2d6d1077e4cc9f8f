// Stands in for StrangeIoC's [Inject] and [PostConstruct] attributes, which live in the global namespace.
using System;

// Marks a property the injector fills; a name picks a binding made with ToName(name).
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class Inject : Attribute
{
    public object name { get; private set; }

    public Inject()
    {
    }

    public Inject(object name)
    {
        this.name = name;
    }
}

// Marks a method the injector calls after it has filled the [Inject] properties.
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class PostConstruct : Attribute
{
}
