using DryIoc;
using Prism.Ioc;
using Meldaza.Services.Sync;
using Meldaza.ViewModels;

namespace Meldaza
{
    public partial class CardOrNoteDetailPage : ContentPageBase
    {
    }
}
