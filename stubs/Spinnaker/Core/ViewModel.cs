// Stand-in for Spinnaker.Core.ViewModel (outside MVVM-to-HTML library): the base of every view
// model shown in a view. Property changes go to the view bound to it; script calls go to its page.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Spinnaker.Core
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised for ExecuteScriptFunction; the bridges showing this view model send the call to their page.</summary>
        internal event Action<ViewModel, string, object[]> ScriptFunctionRequested;

        protected bool SetProperty<T>(string propertyName, ref T field, T value)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(Expression<Func<T>> property, ref T field, T value)
        {
            return SetProperty(PropertyName(property), ref field, value);
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(propertyName, ref field, value);
        }

        protected bool SetProperty<T>(ref T field, T value, Expression<Func<T>> property)
        {
            return SetProperty(PropertyName(property), ref field, value);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(PropertyName(property));
        }

        /// <summary>Calls the script function of the page that shows this view model.</summary>
        protected void ExecuteScriptFunction(string functionName, params object[] args)
        {
            Action<ViewModel, string, object[]> handler = ScriptFunctionRequested;
            if (handler == null)
            {
                SpinnakerConfiguration.Log(SpinnakerLogLevel.DEBUG, "No view shows " + GetType().Name + "; script function " + functionName + " not called");
                return;
            }
            handler(this, functionName, args ?? new object[] { null });
        }

        private static string PropertyName<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression)
            {
                body = ((UnaryExpression)body).Operand;
            }
            MemberExpression member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("Not a property expression: " + property);
            }
            return member.Member.Name;
        }
    }
}
