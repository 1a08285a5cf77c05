/*
 * Lifetime calls of a framework component, plus Dispose through IDisposable; initData is an
 * untyped object.
 */
using System;

namespace BrariVan.Framework.Component
{
    public interface IFrameworkComponent : IDisposable
    {
        void OnInit(object initData);

        void OnReinit(object initData);

        void OnRegister();

        void OnDispose();

        void OnRelease();
    }
}
