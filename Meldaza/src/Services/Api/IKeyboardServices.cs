/*
 * Contract that raises an event carrying the keyboard height as a double.
 */
using System;

namespace Meldaza.Services.Api
{
    public interface IKeyboardServices
    {
        event EventHandler<double> KeyboardHeightChanged;
    }
}
