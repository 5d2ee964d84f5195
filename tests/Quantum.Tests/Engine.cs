using System;
using GameServices;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The engine stand-in and the framework keep static state, as one Unity player does: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quantum.Tests
{
    /// <summary>
    /// Base of the framework's tests: a fresh engine scene per test, and the game services
    /// stand-in on a free loopback port that the code's fixed hosts are mapped to.
    /// </summary>
    public abstract class Engine : IDisposable
    {
        static readonly Lazy<WebApplication> services = new Lazy<WebApplication>(() =>
        {
            WebApplication _app = GameServicesServer.Start(0);
            string _url = System.Linq.Enumerable.First(_app.Urls).TrimEnd('/');
            Environment.SetEnvironmentVariable("UNITY_STANDIN_HOSTS",
                $"game.example={_url};gallery.example={_url};products.example={_url}");
            return _app;
        });

        protected static WebApplication Services => services.Value;
        protected static GameServicesStore Store => services.Value.GetStore();

        protected Engine()
        {
            _ = services.Value;
            StandInHost.Reset();
        }

        public void Dispose() => StandInHost.Reset();
    }
}
