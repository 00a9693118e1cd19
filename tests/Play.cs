/*
 * Wraps one World built from the start, collecting every printed line in lines, and runs typed
 * commands in order. Do returns the session for chaining. The assembly attribute runs all tests
 * one at a time, since they share static state such as GameTime and Time.timeScale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One session from the start: the host's scene, typed commands, and what they printed.
/// </summary>
public class Play
{
    public readonly World world;
    public readonly List<string> lines = new List<string>();

    public Play(params string[] commands)
    {
        world = World.Build(lines.Add);
        Do(commands);
    }

    public Play Do(params string[] commands)
    {
        foreach (var c in commands) world.Do(c);
        return this;
    }

    public GameObject Find(string name) => world.Find(name);
    public T Get<T>(string name) => world.Find(name).GetComponent<T>();
    public object Field(string name, string component, string field) =>
        World.Get(world.Find(name).GetComponents<Component>().First(c => c.GetType().Name == component), field);
    public bool Printed(string text) => lines.Any(l => l.Contains(text));
}
