// Stand-in for the ReactiveUI.Fody package: ToPropertyEx without weaving. Each value of the
// observable is stored into the property's compiler-generated backing field by reflection, then
// PropertyChanged is raised, so the plain getter of an [ObservableAsProperty] auto-property
// returns the latest value.
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    public static class ObservableAsPropertyExtensions
    {
        /// <summary>
        /// The getter reads the backing field and never the helper, so the subscription is made at
        /// once: deferSubscription is accepted for compatibility and ignored.
        /// </summary>
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item,
            TObj source,
            Expression<Func<TObj, TRet>> property,
            TRet initialValue = default,
            bool deferSubscription = false,
            IScheduler scheduler = null)
            where TObj : ReactiveObject
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            var propertyInfo = GetProperty(property);
            var field = FindBackingField(propertyInfo);
            var name = propertyInfo.Name;
            field.SetValue(source, initialValue);
            return new ObservableAsPropertyHelper<TRet>(
                item,
                value =>
                {
                    field.SetValue(source, value);
                    source.RaisePropertyChanged(name);
                },
                value => source.RaisePropertyChanging(name),
                initialValue,
                false,
                scheduler);
        }

        private static PropertyInfo GetProperty<TObj, TRet>(Expression<Func<TObj, TRet>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            var body = property.Body;
            while (body is UnaryExpression unary && body.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member && member.Member is PropertyInfo info)
            {
                return info;
            }

            throw new ArgumentException("ToPropertyEx needs a property expression such as vm => vm.Name.", nameof(property));
        }

        private static FieldInfo FindBackingField(PropertyInfo property)
        {
            var fieldName = "<" + property.Name + ">k__BackingField";
            for (var type = property.DeclaringType; type != null; type = type.BaseType)
            {
                var field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }

            throw new InvalidOperationException(
                "ToPropertyEx: " + property.DeclaringType + "." + property.Name + " must be a getter-only auto-property ([ObservableAsProperty] public T " + property.Name + " { get; }).");
        }
    }
}
