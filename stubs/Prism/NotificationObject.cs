// Stand-in for Prism 4's Microsoft.Practices.Prism.ViewModel.NotificationObject; own code, only the members the client calls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    /// <summary>
    /// Raises PropertyChanged; unlike Prism, a lambda naming a field or static member is accepted,
    /// not rejected.
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null) throw new ArgumentNullException("propertyExpression");
            var member = propertyExpression.Body as MemberExpression;
            if (member == null) throw new ArgumentException("The expression is not a member access expression.", "propertyExpression");
            RaisePropertyChanged(member.Member.Name);
        }
    }
}
