// Part of the small working replacement for StrangeIoC: the injection attributes (global namespace, as in StrangeIoC).
using System;

/// <summary>Marks a property (public or not) to be set by the injector; an optional name picks a named binding.</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class Inject : Attribute
{
    public object name { get; set; }

    public Inject()
    {
    }

    public Inject(object n)
    {
        name = n;
    }
}

/// <summary>Marks a method that the injector calls once all properties are injected; lower priority runs first.</summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class PostConstruct : Attribute
{
    public int priority { get; set; }

    public PostConstruct()
    {
    }

    public PostConstruct(int p)
    {
        priority = p;
    }
}

/// <summary>Marks the constructor that the injector uses; its parameters are taken from the binder.</summary>
[AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = true)]
public class Construct : Attribute
{
}
