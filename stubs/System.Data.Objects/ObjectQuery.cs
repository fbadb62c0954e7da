// Stand-in for Entity Framework 4's ObjectQuery<T> and ObjectSet<T>: LINQ queries over an entity set are run as
// LINQ to Objects over copies of the set's rows (string equality ignoring case, as SQL Server's default collation);
// the entities returned are the context's tracked objects or, with MergeOption.NoTracking, the copies.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Data.Objects
{
    /// <summary>
    /// How query results merge with the objects a context already tracks.
    /// </summary>
    public enum MergeOption
    {
        AppendOnly = 0,
        OverwriteChanges = 1,
        PreserveChanges = 2,
        NoTracking = 3
    }

    /// <summary>
    /// Which values win when an object is refreshed from the store.
    /// </summary>
    public enum RefreshMode
    {
        StoreWins = 1,
        ClientWins = 2
    }

    /// <summary>
    /// A query root over an entity set.
    /// </summary>
    internal interface IObjectQueryRoot
    {
        Type ElementType { get; }

        /// <summary>
        /// Copies of the set's objects, as the store has them, as an in-memory queryable.
        /// </summary>
        IQueryable ReadCopies();

        /// <summary>
        /// A copy that a query returned, merged into the context as the root's MergeOption says.
        /// </summary>
        object Track(object copy);
    }

    /// <summary>
    /// A query over one entity set.
    /// </summary>
    public class ObjectQuery<T> : IOrderedQueryable<T>, IObjectQueryRoot
    {
        private readonly ObjectQuery<T> source;
        private MergeOption mergeOption;

        internal ObjectQuery(ObjectContext context, string entitySetName)
        {
            Context = context;
            EntitySetName = entitySetName;
        }

        private ObjectQuery(ObjectQuery<T> source, string include)
        {
            this.source = source;
            Context = source.Context;
            EntitySetName = source.EntitySetName;
            Includes = source.Includes.Concat(new[] { include }).ToList();
        }

        public ObjectContext Context { get; private set; }

        internal string EntitySetName { get; private set; }

        internal IList<string> Includes = new List<string>();

        public MergeOption MergeOption
        {
            get { return source != null ? source.MergeOption : mergeOption; }
            set
            {
                if (source != null)
                    source.MergeOption = value;
                else
                    mergeOption = value;
            }
        }

        /// <summary>
        /// Names a navigation path to load with the results. Related objects are found through their foreign-key
        /// properties whenever they are read, so the path only is recorded.
        /// </summary>
        public ObjectQuery<T> Include(string path)
        {
            return new ObjectQuery<T>(this, path);
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return Expression.Constant(this); }
        }

        public IQueryProvider Provider
        {
            get { return ObjectQueryProvider.Instance; }
        }

        IQueryable IObjectQueryRoot.ReadCopies()
        {
            return Context.ReadCopies<T>(EntitySetName).AsQueryable();
        }

        object IObjectQueryRoot.Track(object copy)
        {
            return Context.Track(EntitySetName, copy, MergeOption);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Context.Materialize<T>(EntitySetName, MergeOption).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// An entity set of a context: the query over it and the methods that add, attach and remove its objects.
    /// </summary>
    public class ObjectSet<TEntity> : ObjectQuery<TEntity> where TEntity : class
    {
        internal ObjectSet(ObjectContext context, string entitySetName) : base(context, entitySetName)
        {
        }

        public void AddObject(TEntity entity)
        {
            Context.AddObject(EntitySetName, entity);
        }

        public void Attach(TEntity entity)
        {
            Context.AttachTo(EntitySetName, entity);
        }

        public void Detach(TEntity entity)
        {
            Context.Detach(entity);
        }

        public void DeleteObject(TEntity entity)
        {
            Context.DeleteObject(entity);
        }
    }

    /// <summary>
    /// A query composed on an ObjectQuery with the Queryable operators.
    /// </summary>
    internal sealed class ComposedQuery<T> : IOrderedQueryable<T>
    {
        private readonly Expression expression;

        public ComposedQuery(Expression expression)
        {
            this.expression = expression;
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return expression; }
        }

        public IQueryProvider Provider
        {
            get { return ObjectQueryProvider.Instance; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<IObjectQueryRoot> roots;
            var results = ((IEnumerable<T>)new EnumerableQuery<T>(ObjectQueryProvider.Bind(expression, out roots))).ToList();
            return results.Select(r => (T)ObjectQueryProvider.Merge(r, roots)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Runs a query as the store would: each entity set in the expression is replaced by copies of its rows and LINQ to
    /// Objects evaluates it; the entity objects it returns are then merged into their context (tracked objects come
    /// back as the instances the context already has).
    /// </summary>
    internal sealed class ObjectQueryProvider : IQueryProvider
    {
        public static readonly ObjectQueryProvider Instance = new ObjectQueryProvider();

        public IQueryable CreateQuery(Expression expression)
        {
            var elementType = GetElementType(expression.Type);
            return (IQueryable)Activator.CreateInstance(typeof(ComposedQuery<>).MakeGenericType(elementType), expression);
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new ComposedQuery<TElement>(expression);
        }

        public object Execute(Expression expression)
        {
            List<IObjectQueryRoot> roots;
            return Merge(Expression.Lambda(Bind(expression, out roots)).Compile().DynamicInvoke(), roots);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            List<IObjectQueryRoot> roots;
            IQueryProvider linqToObjects = new EnumerableQuery<TResult>(new TResult[0]);
            return (TResult)Merge(linqToObjects.Execute<TResult>(Bind(expression, out roots)), roots);
        }

        /// <summary>
        /// Replaces the entity-set roots of an expression by copies of their rows.
        /// </summary>
        public static Expression Bind(Expression expression, out List<IObjectQueryRoot> roots)
        {
            var binder = new RootBinder();
            var bound = binder.Visit(expression);
            roots = binder.Roots;
            return bound;
        }

        /// <summary>
        /// Merges a result into the context of the first query root of its type; other results stay as they are.
        /// </summary>
        public static object Merge(object result, List<IObjectQueryRoot> roots)
        {
            if (result == null)
                return null;
            var root = roots.FirstOrDefault(r => r.ElementType == result.GetType());
            return root == null ? result : root.Track(result);
        }

        private static Type GetElementType(Type sequenceType)
        {
            var enumerable = sequenceType.IsGenericType && sequenceType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? sequenceType
                : sequenceType.GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable.GetGenericArguments()[0];
        }

        /// <summary>
        /// Binds the entity-set roots. String equality (==, !=, join keys) ignores case, as the database's default
        /// collation (SQL_Latin1_General_CP1_CI_AS) does.
        /// </summary>
        private sealed class RootBinder : ExpressionVisitor
        {
            private static readonly MethodInfo StringEquals = typeof(string).GetMethod("Equals", new[] { typeof(string), typeof(string), typeof(StringComparison) });

            public readonly List<IObjectQueryRoot> Roots = new List<IObjectQueryRoot>();

            protected override Expression VisitBinary(BinaryExpression node)
            {
                if ((node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual)
                    && node.Left.Type == typeof(string) && node.Right.Type == typeof(string) && node.Method != null && node.Method.DeclaringType == typeof(string))
                {
                    Expression equals = Expression.Call(StringEquals, Visit(node.Left), Visit(node.Right), Expression.Constant(StringComparison.OrdinalIgnoreCase));
                    return node.NodeType == ExpressionType.Equal ? equals : Expression.Not(equals);
                }
                return base.VisitBinary(node);
            }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                var method = node.Method;
                if (method.DeclaringType == typeof(Queryable) && (method.Name == "Join" || method.Name == "GroupJoin")
                    && node.Arguments.Count == 5 && method.GetGenericArguments()[2] == typeof(string))
                {
                    var withComparer = typeof(Queryable).GetMethods()
                        .Single(m => m.Name == method.Name && m.GetParameters().Length == 6)
                        .MakeGenericMethod(method.GetGenericArguments());
                    var arguments = node.Arguments.Select(Visit).Concat(new Expression[] { Expression.Constant(StringComparer.OrdinalIgnoreCase, typeof(IEqualityComparer<string>)) });
                    return Expression.Call(withComparer, arguments);
                }
                return base.VisitMethodCall(node);
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                var root = node.Value as IObjectQueryRoot;
                if (root == null)
                    return node;
                Roots.Add(root);
                var objects = root.ReadCopies();
                return Expression.Constant(objects, typeof(IQueryable<>).MakeGenericType(objects.ElementType));
            }
        }
    }
}
