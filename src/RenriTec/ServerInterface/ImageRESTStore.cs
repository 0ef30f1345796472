/*
 * Downloads an image by URL and hands its raw response bytes to the callback together with that
 * URL, so a caller running several loads can match each result to its request.
 */
using System;
using RestSharp;
using RenriTec.Extensions;

namespace RenriTec.ServerInterface
{
	public class ImageRESTStore : RESTStore
	{
		public ImageRESTStore() : base("",ServerApiVersion.v2){}
		public void LoadImage(string imageURL, Action<byte[], string> callback)
		{
			// string.Format with no arguments leaves the URL as it is, but a brace in it throws.
			IRestRequest loadImageRequest = new RestRequest(Method.GET)
			{
				Resource = string.Format(imageURL)
			};

			loadImageRequest.Initialize();
			IntelligentLogger.LogDebug("Loading Image with URL{0}", imageURL);
			ExecuteAsync(loadImageRequest, (response, handle) => ImageLoaded(response, callback, imageURL));
		}

		void ImageLoaded(IRestResponse response, Action<byte[],string> callback, string imageURL)
		{
			IntelligentLogger.LogDebug("Image successfully loaded");
			byte[] receivedImage = response.RawBytes;
			callback(receivedImage, imageURL);

		}

	}
}
