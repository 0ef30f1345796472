// The namespaces RenriTec.Logging and RenriTec.CenterManager are named by `using` lines only.
namespace RenriTec.Logging { }
namespace RenriTec.CenterManager { }
