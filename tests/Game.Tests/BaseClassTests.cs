using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class BaseClassTests
	{
		[Fact]
		public void BaseSceneBringsItsDialogSceneAndItsContainerOutlivesSceneChanges()
		{
			Fresh.Player();
			SceneManager.RegisterScene("TopScene");
			SceneManager.RegisterScene("BaseScene", typeof(BaseContainer));
			SceneManager.RegisterScene("BaseDialogScene");
			SceneManager.LoadScene("TopScene");
			EngineLoop.Step();

			SceneHelper.LoadEssentialDependencies();
			// The second call must not load a second container: the single-instance assertion
			// below would fail.
			SceneHelper.LoadEssentialDependencies();
			EngineLoop.RunFrames(2);

			BaseContainer container = BaseContainer.GetInstance;
			Assert.True(SceneHelper.IsSceneLoaded("BaseDialogScene"));
			Assert.Single(Object.FindObjectsOfType<BaseContainer>());

			SceneManager.LoadScene("TopScene");
			EngineLoop.Step();
			Assert.True(container != null);
			Assert.Same(container, BaseContainer.GetInstance);

			// Loading BaseScene again must still leave one container, the one found before.
			SceneManager.LoadScene("BaseScene", LoadSceneMode.Additive);
			EngineLoop.RunFrames(2);
			Assert.Single(Object.FindObjectsOfType<BaseContainer>());
			Assert.Same(container, BaseContainer.GetInstance);
		}

		[Fact]
		public void MonoSingletonIsMadeOnFirstUseAndSimpleSingletonOnlyFinds()
		{
			Fresh.Player();
			Assert.False(ASingleton<AdIDManager>.HasInstance());
			Assert.Null(AdIDManager.GetInstance);

			Assert.False(ASingleton<BaseContainer>.HasInstance());
			SceneManager.RegisterScene("BaseDialogScene");
			BaseContainer made = BaseContainer.GetInstance;
			Assert.NotNull(made);
			Assert.True(ASingleton<BaseContainer>.HasInstance());
		}

		[Fact]
		public void PasswordIsPbkdf2WithTheViewIdRepeatedAsSalt()
		{
			// The salt is the 7-character view id repeated to fill 32 bytes: byte 7 is '1' again,
			// since 7 % 7 = 0.
			byte[] salt = new byte[32];
			for (int i = 0; i < salt.Length; i++)
				salt[i] = (byte)"1234567"[i % 7];
			string expected = System.Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("secret"), salt, 1, HashAlgorithmName.SHA1, 32));

			Assert.Equal(expected, Rfc2898PasswordEncoder.EncodePassword("secret", "1234567"));
			Assert.NotEqual(expected, Rfc2898PasswordEncoder.EncodePassword("secret", "7654321"));
		}
	}
}
