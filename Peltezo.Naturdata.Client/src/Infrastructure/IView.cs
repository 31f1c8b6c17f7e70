/*
 * A view gets its view model, then Show or ShowDialog.
 */
using System;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public interface IView<in T>
    {
        void SetContext(T viewModel);

        void Show();

        Nullable<bool> ShowDialog();
    }
}
