// Drug.cs imports this namespace; nothing of it is used.
namespace ValueChecker
{
}
