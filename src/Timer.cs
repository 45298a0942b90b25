using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a callback once after a delay in game time. Tasks run on one shared runner, so a host that
/// is inactive still gets its callback; a destroyed host's tasks are dropped.
/// </summary>
public class Timer : MonoBehaviour
{
    public class Task
    {
        public MonoBehaviour host;
        public float dueTime;
        public Action callback;
    }

    private static Timer runner;
    private readonly List<Task> tasks = new List<Task>();

    public static Task Schedule(MonoBehaviour host, float seconds, Action callback)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("Timer");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<Timer>();
        }
        Task task = new Task { host = host, dueTime = Time.time + seconds, callback = callback };
        runner.tasks.Add(task);
        return task;
    }

    void Update()
    {
        foreach (Task task in tasks.ToArray())
        {
            if (task.dueTime > Time.time)
            {
                continue;
            }
            tasks.Remove(task);
            if (task.host != null)
            {
                task.callback();
            }
        }
    }
}
