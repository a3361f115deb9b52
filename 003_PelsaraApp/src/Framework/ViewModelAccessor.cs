/*
 * Gives bindings a Current view model that is either a stored value or the result of a compiled
 * expression, evaluated again on each read. Setting Current drops any attached expression.
 * Attaching an expression raises PropertyChanged for Current, so bindings read it again.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using CommunityToolkit.Mvvm.ComponentModel;
using Garrodex.MVVM;

namespace Pelsara.App.Framework;

/// <summary>
/// Holds the current view model, or reads it through an attached accessor expression.
/// </summary>
public class ViewModelAccessor<TVm> : ObservableObject, IViewModelAccessor<TVm> where TVm : IViewModel
{
    private TVm _current;
    private Func<TVm>? _accessor;

    public ViewModelAccessor(TVm current)
    {
        _current = current;
    }

    public TVm Current
    {
        get => _accessor != null ? _accessor() : _current;
        set
        {
            _accessor = null;
            SetProperty(ref _current, value);
        }
    }

    IViewModel IViewModelAccessor.Current => Current;

    public void AttachCurrent(Expression<Func<TVm>> accessorExpression)
    {
        _accessor = accessorExpression.Compile();
        OnPropertyChanged(nameof(Current));
    }

    public void AttachCurrent(Expression<Func<IViewModel>> accessorExpression)
    {
        var accessor = accessorExpression.Compile();
        // The cast throws InvalidCastException when the expression yields a view model that is not
        // a TVm.
        _accessor = () => (TVm)accessor();
        OnPropertyChanged(nameof(Current));
    }
}
