using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Food's piece counting and Feed_Animal's healing, in the example's _Feeding scene.</summary>
	public class FoodRules : World
	{
		static T Find<T>(string name) where T : Component
		{
			var go = GameObject.Find(name);
			return go != null ? go.GetComponent<T>() : null;
		}

		[Fact]
		public void EatFood_TakesAPieceABite_AndFinishesOneBitePastTheLastFrame()
		{
			Player.Load("_Feeding");
			var carrot = Find<Food>("Carrot");   // 4 frames, one piece a bite
			var look = Find<SpriteAnimsHelper>("CarrotLook");
			Assert.True(carrot.MaxPiecesNotOne());
			Assert.False(carrot.EatFood(1));
			Assert.False(carrot.EatFood(2));   // a big bite takes two
			Assert.Equal(3, look.GetCurrentFrame());
			Assert.Equal("CarrotCollider3", carrot.curCollider.name);
			Assert.False(carrot.testFinishFood(1));   // one piece left
			Assert.True(carrot.testFinishFood(2));
			Assert.False(carrot.EatFood(1));   // the dry run changed nothing: last frame, not finished
			Assert.True(carrot.testFinishFood(1));
			Assert.True(carrot.EatFood(1));
		}

		[Fact]
		public void SingleBiteOverride_FinishesOnTheFirstBite()
		{
			Scenes._Feeding();   // built outside a frame: Start has not run yet
			var apple = Find<Food>("Apple");
			apple.singleBiteOverride = true;
			Host.Frame();
			Assert.False(apple.MaxPiecesNotOne());
			Assert.True(apple.testFinishFood(1));
			Assert.True(apple.EatFood(1));
			Assert.Equal(0, Find<SpriteAnimsHelper>("AppleLook").GetCurrentFrame());
		}

		[Fact]
		public void FeedAnimal_HealsOnlyOnceEveryFoodIsEaten()
		{
			Game_Controller.AnimalBeingHealed = "Cat";
			Game_Controller.HealedAnimal["Cat"] = false;
			Game_Controller.HealedAnimal["Dog"] = false;
			Player.Load("_Feeding");
			foreach (var name in new[] { "Apple", "Carrot" })
			{
				var food = Find<Food>(name);
				for (int i = 0; i < 400 && food != null; i++)
				{
					food.SetEating(true);   // what the mouth does while the food touches it
					Host.Frame();
				}
				Assert.True(food == null, name + " not eaten");
			}
			Player.Wait(2f);
			Assert.False(Game_Controller.HealedAnimal["Cat"]);   // the cookie is left
			Assert.False(Saw("scene _CharacterSelect"));

			var cookie = Find<Food_oldstyle>("Cookie");
			cookie.foodGrabbed = true;
			cookie.transform.position = GameObject.Find("Mouth").transform.position;
			Player.Wait(2f);
			Assert.True(Find<Food_oldstyle>("Cookie") == null);
			Assert.True(Game_Controller.HealedAnimal["Cat"]);
			Assert.False(Game_Controller.HealedAnimal["Dog"]);
			Player.Wait(6f);
			Assert.True(Saw("anim CloudGardin(Clone) Close"));
			Assert.True(Saw("scene _CharacterSelect"));
		}
	}
}
