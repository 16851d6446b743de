using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// See: http://stackoverflow.com/questions/19133979/expressions-remapping-expressionmemberaccess-automatically :: 2013-10-02.
    /// <para>Used as a Visitor to convert an expression on an <see cref="IBusinessObject"/> into an expression applicable to an <see cref="IModel"/>.</para>
    /// </summary>
    public class BusinessObjectExpressionConverter : ExpressionVisitor
    {
        #region Fields

        /// <summary>
        /// The parameter expression storing the IModel type information (used when generating new internal expressions).
        /// </summary>
        private ParameterExpression _paramExpression;

        /// <summary>
        /// The type whose predicates are converted, and the type they are converted to.
        /// </summary>
        private readonly Type _sourceType = typeof(IBusinessObject);
        private readonly Type _targetType = typeof(IModel);

        #endregion Fields


        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="BusinessObjectExpressionConverter"/> object.
        /// </summary>
        public BusinessObjectExpressionConverter()
        {
        }

        /// <summary>
        /// Converts predicates over a business object type into predicates over its model type,
        /// matching members by name.
        /// </summary>
        public BusinessObjectExpressionConverter(Type sourceType, Type targetType)
        {
            _sourceType = sourceType;
            _targetType = targetType;
        }

        #endregion Constructors


        #region Public Methods

        /// <summary>
        /// Parses the specified <see cref="Expression"/> into an equivalent <see cref="Expression"/>.
        /// </summary>
        /// <param name="expr">An Expression object representing a predicate targeting an IBusinessObject.</param>
        /// <returns>The converted expression.</returns>
        public Expression Convert(Expression expr)
        {
            return Visit(expr);
        }

        #endregion Public Methods


        #region Protected Methods

        /// <summary>
        /// Only a lambda of exactly Func&lt;IBusinessObject, bool&gt; is rewritten; any other
        /// lambda shape, including one over a derived business type, passes through unchanged and
        /// keeps its original parameter.
        /// </summary>
        protected override Expression VisitLambda<T>(Expression<T> node)
        {
            // Determine whether this expression represents a function that targets an IBusinessObject implementation.
            // If it does, then create a parameter expression that is for an IModel object instead.
            if (typeof(T) == typeof(Func<,>).MakeGenericType(_sourceType, typeof(bool)))
            {
                // The replacement parameter is stored in a field so VisitParameter can return this
                // same instance; Expression trees bind parameters by reference, so a fresh
                // parameter per use would leave the body unbound.
                _paramExpression = Expression.Parameter(_targetType, "p");

                // The body is visited after the field is set, so every IBusinessObject parameter
                // and member inside it already maps to the IModel parameter.
                return Expression.Lambda(typeof(Func<,>).MakeGenericType(_targetType, typeof(bool)), Visit(node.Body), _paramExpression);
            }
            else
            {
                return base.VisitLambda<T>(node);
            }
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            // Determine whether this member expression represents a member (property or column) of IBusinessObject.
            // If so- then return a member access on IModel.
            if (node.Member.DeclaringType.IsAssignableFrom(_sourceType))
            {
                // Members are matched by name only, so IModel must expose a public instance member
                // with the same name for each IBusinessObject member used in the predicate.
                var prop = _targetType.GetMember(node.Member.Name, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault();

                if (prop == null)
                    throw new InvalidOperationException("Cannot identify corresponding member of IModel");

                // The inner expression is visited first so the member is read from the IModel
                // parameter rather than the original IBusinessObject one.
                return Expression.MakeMemberAccess(Visit(node.Expression), prop);
            }
            else
            {
                return base.VisitMember(node);
            }
        }

        /// <summary>
        /// Best supporting reference: http://stackoverflow.com/questions/557508/a-good-linq-expressions-how-do-i-example :: 2013-10-02.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression node)
        {
            // If the parameter is of type IBusinessObject then replace it with the IModel parameter.

            if (node.Type == _sourceType)
            {
                // This returns null unless VisitLambda has already set the field, so an expression
                // visited outside a matching lambda yields an invalid tree.
                return _paramExpression;
            }
            else
            {
                return base.VisitParameter(node);
            }
        }

        #endregion Protected Methods
    }
}
