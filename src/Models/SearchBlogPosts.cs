using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using fenrarel.Controls;
using fenrarel.ViewModel;
using fenrarel.Helper;

namespace fenrarel.Models
{
}
