// Stand-in for the SharePoint 2010 client object model for Silverlight (Microsoft.SharePoint.Client): request batching and loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Microsoft.SharePoint.Client
{
    public delegate void ClientRequestSucceededEventHandler(object sender, ClientRequestSucceededEventArgs args);

    public delegate void ClientRequestFailedEventHandler(object sender, ClientRequestFailedEventArgs args);

    public class ClientRequestSucceededEventArgs : EventArgs
    {
    }

    public class ClientRequestFailedEventArgs : EventArgs
    {
        internal ClientRequestFailedEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
        public string Message { get { return Exception.Message; } }
    }

    public class ServerException : Exception
    {
        internal ServerException(string message) : base(message) { }
    }

    public class PropertyOrFieldNotInitializedException : InvalidOperationException
    {
        internal PropertyOrFieldNotInitializedException(string name)
            : base("The property or field '" + name + "' has not been initialized. It has not been requested or the request has not been executed. It may need to be explicitly requested.") { }
    }

    public class CollectionNotInitializedException : InvalidOperationException
    {
        internal CollectionNotInitializedException()
            : base("The collection has not been initialized. It has not been requested or the request has not been executed. It may need to be explicitly requested.") { }
    }

    public class ClientContext : IDisposable
    {
        readonly List<Action> pending = new List<Action>();
        Web web;

        public ClientContext(string webFullUrl)
        {
            Url = webFullUrl;
        }

        public string Url { get; private set; }

        public Web Web { get { return web ?? (web = new Web(this)); } }

        internal string SitePath { get { return Uri.UnescapeDataString(new Uri(Url).AbsolutePath).TrimEnd('/'); } }

        internal void Queue(Action action)
        {
            lock (pending)
                pending.Add(action);
        }

        public void Load<T>(T clientObject, params Expression<Func<T, object>>[] retrievals) where T : ClientObject
        {
            var retrieval = new Retrieval(retrievals);
            Queue(() => clientObject.Fetch(retrieval));
        }

        /// <summary>
        /// No thread check is made here, so the batch runs even on the UI thread. In Silverlight
        /// the library's ExecuteQuery throws InvalidOperationException on that thread, and
        /// ExecuteQueryAsync has to be used instead.
        /// </summary>
        public void ExecuteQuery()
        {
            Run(Take());
        }

        public void ExecuteQueryAsync(ClientRequestSucceededEventHandler succeededCallback, ClientRequestFailedEventHandler failedCallback)
        {
            List<Action> batch = Take();
            new Thread(() =>
            {
                Exception error = null;
                try
                {
                    Run(batch);
                }
                catch (Exception e)
                {
                    error = e;
                }
                try
                {
                    if (error == null)
                        succeededCallback(this, new ClientRequestSucceededEventArgs());
                    else
                        failedCallback(this, new ClientRequestFailedEventArgs(error));
                }
                catch (Exception e)
                {
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => ExceptionDispatchInfo.Throw(e));
                }
            }) { IsBackground = true }.Start();
        }

        List<Action> Take()
        {
            lock (pending)
            {
                List<Action> batch = pending.ToList();
                pending.Clear();
                return batch;
            }
        }

        static void Run(List<Action> batch)
        {
            lock (Store.Gate)
                foreach (Action action in batch)
                    action();
        }

        public void Dispose()
        {
        }
    }

    public class ApplicationContext : ClientContext
    {
        ApplicationContext(string url) : base(url) { }

        /// <summary>
        /// Each read builds a new context straight from the MS.SP.url init parameter, so loads
        /// queued on one Current are not run by another. The library's ApplicationContext.Current
        /// instead returns the single context set up by ApplicationContext.Init, and this stub has
        /// no Init.
        /// </summary>
        public static ApplicationContext Current
        {
            get
            {
                string url = null;
                if (System.Windows.Application.Current == null || !System.Windows.Application.Current.Host.InitParams.TryGetValue("MS.SP.url", out url))
                    return null;
                return new ApplicationContext(url);
            }
        }
    }

    public class ClientObject
    {
        internal ClientObject(ClientContext context)
        {
            Context = context;
        }

        internal ClientContext Context { get; private set; }

        public void Retrieve()
        {
            Context.Load(this);
        }

        internal virtual void Fetch(Retrieval retrieval)
        {
        }
    }

    public class ClientObjectCollection<T> : ClientObject, IEnumerable<T> where T : ClientObject
    {
        List<T> items;

        internal ClientObjectCollection(ClientContext context) : base(context) { }

        internal void Fill(IEnumerable<T> loaded)
        {
            items = loaded.ToList();
        }

        List<T> Items { get { return items ?? throw new CollectionNotInitializedException(); } }

        public int Count { get { return Items.Count; } }

        public T this[int index] { get { return Items[index]; } }

        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class ClientObjectQueryableExtension
    {
        public static IEnumerable<T> Include<T>(this IEnumerable<T> clientObjects, params Expression<Func<T, object>>[] retrievals) where T : ClientObject
        {
            return clientObjects;
        }
    }

    internal class Retrieval
    {
        internal bool Defaults = true;
        internal readonly HashSet<string> Names = new HashSet<string>();

        internal Retrieval(IEnumerable<LambdaExpression> retrievals)
        {
            foreach (LambdaExpression lambda in retrievals)
            {
                Defaults = false;
                Add(lambda.Body);
            }
        }

        void Add(Expression expression)
        {
            if (expression is UnaryExpression unary)
                Add(unary.Operand);
            else if (expression is LambdaExpression lambda)
                Add(lambda.Body);
            else if (expression is MemberExpression member)
                Names.Add(member.Member.Name);
            else if (expression is MethodCallExpression call && call.Method.Name == "get_Item")
                Names.Add((string)Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke());
            else if (expression is MethodCallExpression include)
                foreach (Expression argument in ((NewArrayExpression)include.Arguments[1]).Expressions)
                    Add(argument);
        }

        internal bool Has(string name)
        {
            return Defaults || Names.Contains(name);
        }
    }
}
