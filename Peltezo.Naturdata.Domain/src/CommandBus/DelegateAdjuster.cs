/*
 * Wraps an Action over a derived type as an Action over its base type by compiling a lambda that
 * casts its argument.
 */
using System;
using System.Linq.Expressions;

namespace Peltezo.Naturdata.Domain.CommandBus
{
    public static class DelegateAdjuster
    {
        public static Action<BaseT> CastArgument<BaseT, DerivedT>(Expression<Action<DerivedT>> source)
            where DerivedT : BaseT
        {
            if (typeof(DerivedT) == typeof(BaseT))
            {
                return (Action<BaseT>)(object)source.Compile();
            }
            ParameterExpression sourceParameter = Expression.Parameter(typeof(BaseT), "source");
            // The generated body casts the BaseT argument to DerivedT, so a call with any other
            // BaseT fails at run time.
            var result = Expression.Lambda<Action<BaseT>>
                (
                Expression.Invoke(source, Expression.Convert(sourceParameter, typeof(DerivedT))), sourceParameter
                );
            return result.Compile();
        }
    }
}
