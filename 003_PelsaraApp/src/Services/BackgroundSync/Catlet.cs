/*
 * A catlet as pelsara-zero reports it: an identifier and a name.
 */
namespace Pelsara.App.Services.BackgroundSync;

public record Catlet(string Id, string Name);
