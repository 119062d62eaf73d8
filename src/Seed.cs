/// <summary>
/// An empty class with only a parameterless constructor and no state.
/// </summary>
public class Seed {
	public Seed() {
	}
}
