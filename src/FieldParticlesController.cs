/*
 * Spawns one-off particle effects at field cells by filling ParticleSystem.Particle structs by
 * hand and passing them to Emit. Each effect converts item coordinates with the same grid mapping,
 * copies size, colour and lifetime from a system's start settings, and sets its own velocities or
 * rotations. The array-based effects index a fixed number of systems. Update maps keys Q through U
 * to stone bursts along row 3.
 */
using UnityEngine;

public class FieldParticlesController : MonoBehaviour {

	public ParticleSystem Bubbles;
	public ParticleSystem Explode;
	public Transform MainFieldParent;

	/// <summary>
	/// The emit methods index these arrays directly: Jar1 needs at least 5 systems, Aquarium1 at
	/// least 3 and Conch at least 4.
	/// </summary>
	public ParticleSystem[] Jar1;
	public ParticleSystem[] Aquarium1;
	public ParticleSystem[] Aquarium2;
	public ParticleSystem[] Conch;
	public ParticleSystem LineParticle;
	public ParticleSystem BombExplode;
	public ParticleSystem AmuletExplode;
	public ParticleSystem DamageEffect;
	/// <summary>
	/// Colours for the six coloured stone types, in the order blue, green, purple, red, white,
	/// yellow. At least six entries are read.
	/// </summary>
	[SerializeField] Color[] stoneColors;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Each key fires a stone burst at row 3, columns 0 to 6, one key per stone type. The plain
		// Stone type gets no palette entry and stays white.
		if (Input.GetKeyDown(KeyCode.Q)) {
			EmmitStone(new ItemCoords(0, 3), ItemType.Stone);
		}
		if (Input.GetKeyDown(KeyCode.W)) {
			EmmitStone(new ItemCoords(1, 3), ItemType.StoneBlue);
		}
		if (Input.GetKeyDown(KeyCode.E)) {
			EmmitStone(new ItemCoords(2, 3), ItemType.StoneGreen);
		}
		if (Input.GetKeyDown(KeyCode.R)) {
			EmmitStone(new ItemCoords(3, 3), ItemType.StonePurple);
		}
		if (Input.GetKeyDown(KeyCode.T)) {
			EmmitStone(new ItemCoords(4, 3), ItemType.StoneRed);
		}
		if (Input.GetKeyDown(KeyCode.Y)) {
			EmmitStone(new ItemCoords(5, 3), ItemType.StoneWhite);
		}
		if (Input.GetKeyDown(KeyCode.U)) {
			EmmitStone(new ItemCoords(6, 3), ItemType.StoneYellow);
		}
	}

	public void EmmitBuubles(ItemCoords coords) {
		// One Explode particle at the cell, plus ten Bubbles particles scattered around it.
		var pos = GetPostitionByItemCoords(coords);
		var shardsF1 = new ParticleSystem.Particle();
		shardsF1.position = pos;
		shardsF1.size = Explode.startSize;
		shardsF1.color = Explode.startColor;
		shardsF1.rotation = Random.Range(0f, 369f);
		shardsF1.startLifetime = Explode.startLifetime;
		shardsF1.lifetime = Explode.startLifetime;
		Explode.Emit(shardsF1);
		for (int i = 0; i < 10; i++) {
			// Integer Random.Range excludes its maximum, so each offset is a whole number from -20
			// to 19.
			float deltaX = Random.Range(-20, 20);
			float deltaY = Random.Range(-20, 20);
			Vector3 delta = new Vector3(deltaX, deltaY, 0);
			var shardsF2 = new ParticleSystem.Particle();
			shardsF2.position = pos + delta;
			// Sizes grow with the loop index, from 5 to 14.
			shardsF2.size = 5 + i;
			shardsF2.startLifetime = Bubbles.startLifetime;
			shardsF2.color = Bubbles.startColor;
			shardsF2.rotation = Bubbles.startRotation;
			shardsF2.lifetime = Bubbles.startLifetime;
			// Each component is random in [-1, 1], so the direction is random and the speed runs
			// from 0 up to about 1.41 times startSpeed.
			shardsF2.velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * Bubbles.startSpeed;
			Bubbles.Emit(shardsF2);
		}
	}

	public void EmmitBombExplode(ItemCoords coords, bool big = false) {
		var pos = GetPostitionByItemCoords(coords);
		var particlesParams = new ParticleSystem.Particle();
		particlesParams.position = pos;
		particlesParams.size = BombExplode.startSize;
		particlesParams.color = BombExplode.startColor;
		particlesParams.rotation = Random.Range(0f, 359f);
		particlesParams.startLifetime = BombExplode.startLifetime;
		particlesParams.lifetime = BombExplode.startLifetime;
		// The size from startSize is doubled, so a start size of 30 becomes 60.
		if (big) {
			particlesParams.size *= 2;
		}
		BombExplode.Emit(particlesParams);
	}

	public void EmmitAmuletExplode(ItemCoords coords) {
		var pos = GetPostitionByItemCoords(coords);
		var particlesParams = new ParticleSystem.Particle();
		particlesParams.position = pos;
		particlesParams.size = AmuletExplode.startSize;
		particlesParams.color = AmuletExplode.startColor;
		particlesParams.startLifetime = BombExplode.startLifetime;
		particlesParams.lifetime = BombExplode.startLifetime;
		AmuletExplode.Emit(particlesParams);
	}

	/// <summary>
	/// Emits a single particle using DamageEffect's own start size, colour and lifetime.
	/// </summary>
	public void PlayDamageEffect(ItemCoords coords)
	{
		var pos = GetPostitionByItemCoords(coords);
		var particlesParams = new ParticleSystem.Particle();
		particlesParams.position = pos;
		particlesParams.size = DamageEffect.startSize;
		particlesParams.color = DamageEffect.startColor;
		particlesParams.startLifetime = DamageEffect.startLifetime;
		particlesParams.lifetime = DamageEffect.startLifetime;
		DamageEffect.Emit(particlesParams);
	}

	private Vector3 GetPostitionByItemCoords(ItemCoords coords) {
		float x = coords.I * Constants.CELL_SIZE;
		float y = -coords.J * Constants.CELL_SIZE;
		Vector3 pos = new Vector3(x, y, 0);
		return pos;
	}

	/// <summary>
	/// Emits five shards from the cell centre, one per system: one straight right and four along
	/// diagonals.
	/// </summary>
	public void EmmitJar1(ItemCoords coords) {
		var pos = GetPostitionByItemCoords(coords);
		var shardsF1 = new ParticleSystem.Particle();
		shardsF1.position = pos;
		shardsF1.size = Jar1[0].startSize;
		shardsF1.color = Jar1[0].startColor;
		shardsF1.startLifetime = Jar1[0].startLifetime;
		shardsF1.lifetime = Jar1[0].startLifetime;
		// Each shard draws its own speed from 120 to 200. The diagonal vectors have length about
		// 0.71, so diagonal shards end up at roughly 85 to 141.
		shardsF1.velocity = new Vector3(1f, 0, 0) * Random.Range(120f, 200f);
		var shardsF2 = new ParticleSystem.Particle();
		shardsF2.position = pos;
		shardsF2.size = Jar1[1].startSize;
		shardsF2.color = Jar1[1].startColor;
		shardsF2.startLifetime = Jar1[1].startLifetime;
		shardsF2.lifetime = Jar1[1].startLifetime;
		shardsF2.velocity = new Vector3(.5f, -.5f, 0) * Random.Range(120f, 200f);
		var shardsF3 = new ParticleSystem.Particle();
		shardsF3.position = pos;
		shardsF3.size = Jar1[2].startSize;
		shardsF3.color = Jar1[2].startColor;
		shardsF3.startLifetime = Jar1[2].startLifetime;
		shardsF3.lifetime = Jar1[2].startLifetime;
		shardsF3.velocity = new Vector3(-.5f, .5f, 0) * Random.Range(120f, 200f);
		var shardsF4 = new ParticleSystem.Particle();
		shardsF4.position = pos;
		shardsF4.size = Jar1[3].startSize;
		shardsF4.color = Jar1[3].startColor;
		shardsF4.startLifetime = Jar1[3].startLifetime;
		shardsF4.lifetime = Jar1[3].startLifetime;
		shardsF4.velocity = new Vector3(-.5f, -.5f, 0) * Random.Range(120f, 200f);
		var shardsF5 = new ParticleSystem.Particle();
		shardsF5.position = pos;
		shardsF5.size = Jar1[4].startSize;
		shardsF5.color = Jar1[4].startColor;
		shardsF5.startLifetime = Jar1[4].startLifetime;
		shardsF5.lifetime = Jar1[4].startLifetime;
		shardsF5.velocity = new Vector3(.5f, .5f, 0) * Random.Range(120f, 200f);
		Jar1[0].Emit(shardsF1);
		Jar1[1].Emit(shardsF2);
		Jar1[2].Emit(shardsF3);
		Jar1[3].Emit(shardsF4);
		Jar1[4].Emit(shardsF5);
	}
	/// <summary>
	/// Emits three shards: up-left at a random speed, then up-right and down-right at fixed
	/// multipliers. Halving the sum of two unit axes gives length about 0.71, so the multiplier 70
	/// yields a speed of about 49.
	/// </summary>
	public void EmmitAquarium1(ItemCoords coords) {
		var pos = GetPostitionByItemCoords(coords);
		var shardsF1 = new ParticleSystem.Particle();
		shardsF1.position = pos;
		shardsF1.size = Aquarium1[0].startSize;
		shardsF1.color = Aquarium1[0].startColor;
		shardsF1.startLifetime = Aquarium1[0].startLifetime;
		shardsF1.lifetime = Aquarium1[0].startLifetime;
		shardsF1.velocity = (Vector3.up + Vector3.left) / 2 * Random.Range(90f, 120f);
		var shardsF2 = new ParticleSystem.Particle();
		shardsF2.position = pos;
		shardsF2.size = Aquarium1[1].startSize;
		shardsF2.color = Aquarium1[1].startColor;
		shardsF2.startLifetime = Aquarium1[1].startLifetime;
		shardsF2.lifetime = Aquarium1[1].startLifetime;
		shardsF2.velocity = (Vector3.up + Vector3.right) / 2 * 70;
		var shardsF3 = new ParticleSystem.Particle();
		shardsF3.position = pos;
		shardsF3.size = Aquarium1[2].startSize;
		shardsF3.color = Aquarium1[2].startColor;
		shardsF3.startLifetime = Aquarium1[2].startLifetime;
		shardsF3.lifetime = Aquarium1[2].startLifetime;
		shardsF3.velocity = (Vector3.down + Vector3.right) / 2 * 60;
		Aquarium1[0].Emit(shardsF1);
		Aquarium1[1].Emit(shardsF2);
		Aquarium1[2].Emit(shardsF3);
	}

	/// <summary>
	/// Cross fires both line effects. Any other LightType value emits nothing.
	/// </summary>
	public void EmmitLigtning(ItemCoords coords, LightType type) {
		var pos = GetPostitionByItemCoords(coords);

		switch (type) {
			case LightType.Vertical: {
					EmmitVertical(pos);
				}
				break;
			case LightType.Horizontal: {
					EmmitHorizontal(pos);
				}
				break;
			case LightType.Cross: {
					EmmitVertical(pos);
					EmmitHorizontal(pos);
				}
				break;
		}
	}

	private void EmmitVertical(Vector3 pos) {
		var particle1 = new ParticleSystem.Particle();
		particle1.position = pos;
		particle1.size = LineParticle.startSize;
		particle1.color = LineParticle.startColor;
		particle1.startLifetime = LineParticle.startLifetime;
		particle1.lifetime = LineParticle.startLifetime;
		// Two particles leave the cell in opposite directions at 1536 each, with rotations 90 and
		// 270.
		particle1.velocity = Vector3.up * 1536;
		particle1.rotation = 90;
		var particle2 = new ParticleSystem.Particle();
		particle2.position = pos;
		particle2.size = LineParticle.startSize;
		particle2.color = LineParticle.startColor;
		particle2.startLifetime = LineParticle.startLifetime;
		particle2.lifetime = LineParticle.startLifetime;
		particle2.velocity = Vector3.down * 1536;
		particle2.rotation = 270;
		LineParticle.Emit(particle1);
		LineParticle.Emit(particle2);
	}

	private void EmmitHorizontal(Vector3 pos) {
		var particle1 = new ParticleSystem.Particle();
		particle1.position = pos;
		particle1.size = LineParticle.startSize;
		particle1.color = LineParticle.startColor;
		particle1.startLifetime = LineParticle.startLifetime;
		particle1.lifetime = LineParticle.startLifetime;
		// Works like the vertical pair but along x, with rotations 0 and 180.
		particle1.velocity = Vector3.left * 1536;
		particle1.rotation = 0;
		var particle2 = new ParticleSystem.Particle();
		particle2.position = pos;
		particle2.size = LineParticle.startSize;
		particle2.color = LineParticle.startColor;
		particle2.startLifetime = LineParticle.startLifetime;
		particle2.lifetime = LineParticle.startLifetime;
		particle2.velocity = Vector3.right * 1536;
		particle2.rotation = 180;
		LineParticle.Emit(particle1);
		LineParticle.Emit(particle2);
	}

	/// <summary>
	/// Chooses a colour by stone type and always emits through the Conch systems. Types outside the
	/// six coloured stones keep the white default.
	/// </summary>
	public void EmmitStone(ItemCoords coords, ItemType type) {
		Color targetColor = Color.white;

		switch (type) {
			case ItemType.StoneBlue: {
				targetColor = stoneColors[0];
			}
			break;
			case ItemType.StoneGreen: {
				targetColor = stoneColors[1];
			}
			break;
			case ItemType.StonePurple: {
				targetColor = stoneColors[2];
			}
			break;
			case ItemType.StoneRed: {
				targetColor = stoneColors[3];
			}
			break;
			case ItemType.StoneWhite: {
				targetColor = stoneColors[4];
			}
			break;
			case ItemType.StoneYellow: {
				targetColor = stoneColors[5];
			}
			break;
		}

		EmmitStoneParticle(coords, Conch, targetColor);
	}

	/// <summary>
	/// Uses the same three velocities as the aquarium burst plus a down-left shard at 60. Every
	/// shard is tinted targetColor instead of the system's start colour.
	/// </summary>
	private void EmmitStoneParticle(ItemCoords coords, ParticleSystem[] targetParticle, Color targetColor) {
		var pos = GetPostitionByItemCoords(coords);
		var shardsF1 = new ParticleSystem.Particle();
		shardsF1.position = pos;
		shardsF1.size = targetParticle[0].startSize;
		shardsF1.color = targetColor;
		shardsF1.startLifetime = targetParticle[0].startLifetime;
		shardsF1.lifetime = targetParticle[0].startLifetime;
		shardsF1.velocity = (Vector3.up + Vector3.left) / 2 * Random.Range(90f, 120f);
		var shardsF2 = new ParticleSystem.Particle();
		shardsF2.position = pos;
		shardsF2.size = targetParticle[1].startSize;
		shardsF2.color = targetColor;
		shardsF2.startLifetime = targetParticle[1].startLifetime;
		shardsF2.lifetime = targetParticle[1].startLifetime;
		shardsF2.velocity = (Vector3.up + Vector3.right) / 2 * 70;
		var shardsF3 = new ParticleSystem.Particle();
		shardsF3.position = pos;
		shardsF3.size = targetParticle[2].startSize;
		shardsF3.color = targetColor;
		shardsF3.startLifetime = targetParticle[2].startLifetime;
		shardsF3.lifetime = targetParticle[2].startLifetime;
		shardsF3.velocity = (Vector3.down + Vector3.right) / 2 * 60;
		var shardsF4 = new ParticleSystem.Particle();
		shardsF4.position = pos;
		shardsF4.size = targetParticle[3].startSize;
		shardsF4.color = targetColor;
		shardsF4.startLifetime = targetParticle[3].startLifetime;
		shardsF4.lifetime = targetParticle[3].startLifetime;
		shardsF4.velocity = (Vector3.down + Vector3.left) / 2 * 60;
		// Each of the first four systems receives exactly one shard.
		targetParticle[0].Emit(shardsF1);
		targetParticle[1].Emit(shardsF2);
		targetParticle[2].Emit(shardsF3);
		targetParticle[3].Emit(shardsF4);
	}
}	
