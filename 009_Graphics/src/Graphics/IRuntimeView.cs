/*
 * Runtime view contract with an open hook and an adorner visibility flag.
 */
namespace Graphics;

public interface IRuntimeView
{
	void OnOpen();

	bool IsAdornerVisible { get; set; }
}
