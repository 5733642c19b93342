/// <summary>
/// A shot that flies straight ahead at its speed
/// </summary>
public class Projectile_Straight : AProjectile
{
	protected override void Move(float deltaTime)
	{
		transform.position += transform.forward * (Speed * deltaTime);
	}
}
