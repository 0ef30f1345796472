// The namespaces below are named by `using` lines only (an empty namespace exists only in the
// assembly that declares it, so RenriTec.Authentication, named here, is declared here too).
namespace BelsaZa.Utils { }
namespace BelsaZa.Services { }
namespace BelsaZa.Fragments { }
namespace BelsaZa.Data { }
namespace BelsaZa.CustomControls { }
namespace BelsaZa.DialogActivities { }
namespace BelsaZa.Library.Controllers { }
namespace RenriTec.Authentication { }
