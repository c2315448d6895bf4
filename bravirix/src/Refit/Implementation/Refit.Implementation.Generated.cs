/*
 * Implements the REST API interfaces in bravirix.Rest.Api (content, documents, account, messenger,
 * courses, student and notification) as private nested classes that turn each interface call into
 * an HTTP request through Refit. Each class keeps the HttpClient and IRequestBuilder passed to its
 * constructor. Every method packs its parameters into an object array in declaration order. It
 * then asks the builder for the request function that matches the method's name and parameter
 * types, calls that function at once with the client and the array, and casts the object result to
 * Task<string>, so callers get the response body as text. Beyond those two references no class
 * holds state, and this code imposes no order between calls.
 */
#pragma warning disable

namespace Refit.Implementation {
	using System;
	using System.Net.Http;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	/// <inheritdoc />
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	[System.Diagnostics.DebuggerNonUserCode]
	[global::bravirixRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal static class Generatedbravirix
	{
		/// <summary>
		/// Client for course sections, lessons and lesson widgets. UpdateLesson and SortLesson are
		/// overloaded, so each call passes an exact Type array. The builder finds the interface
		/// method by name plus parameter types, and an array that disagrees with the signature
		/// would select the other overload or none at all.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[global::bravirixRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private class bravirixRestApiIContentApi : global::bravirix.Rest.Api.IContentApi
		{
			/// <summary>
			/// Set once in the constructor and read by every method to obtain its request function.
			/// The constructor does no null check, so a missing builder shows up only when the
			/// first API method runs.
			/// </summary>
			private readonly IRequestBuilder requestBuilder;

			/// <summary>
			/// Passed to each request function as its first argument. Its base address, default
			/// headers and handlers therefore decide where every request of this class goes and how
			/// it is sent.
			/// </summary>
			public HttpClient Client { get; }
			/// <summary>
			/// Stores both dependencies unchanged. Nothing in the class disposes or reconfigures
			/// the client, so its lifetime belongs to the code that created it.
			/// </summary>
			public bravirixRestApiIContentApi(HttpClient client, IRequestBuilder requestBuilder)
			{
				Client = client;
				this.requestBuilder = requestBuilder;
			}

			/// <inheritdoc />
			public Task<string> CreateSection(string id, string title)
			{
				// The order here must match the interface's parameter order, because Refit binds
				// argument values to parameters by index, not by name.
				var arguments = new object[] { id, title };
				// The Type array names two strings, which picks the two-string CreateSection
				// signature. The cast to Task<string> matches that method's declared return type.
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateSection", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateLesson(string course_id, string category_id, string title, string points, int stop, string price, string sort)
			{
				// stop is the one int and is boxed into the array; the rest stay strings. Changing
				// a parameter's type means changing both this entry and the typeof at the same
				// index.
				var arguments = new object[] { course_id, category_id, title, points, stop, price, sort };
				// The seven-entry Type array has typeof(int) at index 4, matching stop. For
				// example, CreateLesson("5", "2", "Intro", "10", 0, "0", "1") places the boxed 0
				// in that slot, and the other six values are bound as strings.
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateLesson", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(int), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Navigation(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Navigation", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdateSection(int id, string title)
			{
				// Unlike the string ids used for lessons, the section id here is an int, so its
				// slot in both arrays is typed int.
				var arguments = new object[] { id, title };
				// The (int, string) pair selects UpdateSection. The int id is boxed on the way
				// into the arguments array.
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateSection", new Type[] { typeof(int), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdateLesson(string id, string title, string view_points, string stop, string price)
			{
				// Text-field overload of UpdateLesson: all five values are strings, including
				// stop, which CreateLesson takes as an int.
				var arguments = new object[] { id, title, view_points, stop, price };
				// Five typeof(string) entries distinguish this UpdateLesson from the (string,
				// StreamPart) overload below, even though both share the method name passed to the
				// builder.
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateLesson", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdateLesson(string id, StreamPart image)
			{
				// The image is a Refit StreamPart, a stream with a file name and content type that
				// is sent as one part of a multipart body.
				var arguments = new object[] { id, image };
				// Here the second Type entry is StreamPart, not string. The builder resolves the
				// image-upload UpdateLesson rather than the five-string one, although both calls
				// pass the same name.
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateLesson", new Type[] { typeof(string), typeof(StreamPart) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteSection(int id)
			{
				// A single boxed int id. DeleteLesson below has the same shape but a different
				// name, so the name alone tells the two requests apart.
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteSection", new Type[] { typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteLesson(int id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteLesson", new Type[] { typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteImageLesson(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteImageLesson", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Lesson(string id)
			{
				var arguments = new object[] { id };
				// Lesson takes a string id. With a single argument the Type array has one entry,
				// and the request depends only on that id and the attributes on the interface
				// method.
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Lesson", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SendTestWidgetAnswer(string id, string answer)
			{
				// The answer is sent as a string exactly as the caller formats it. This client
				// does no validation or encoding of its own.
				var arguments = new object[] { id, answer };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SendTestWidgetAnswer", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CompleteLesson(string id)
			{
				// CompleteLesson and UncompleteLesson differ only in the method name given to the
				// builder, so each maps to its own endpoint through the interface attributes.
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CompleteLesson", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UncompleteLesson(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UncompleteLesson", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditTextWidget(string id, string content)
			{
				// The widget edit methods for text, video, audio, test and table all share the
				// (string id, string content) shape. Each is told apart only by the method name
				// passed to the builder.
				var arguments = new object[] { id, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditTextWidget", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditVideoWidget(string id, string content)
			{
				var arguments = new object[] { id, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditVideoWidget", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditAudioWidget(string id, string content)
			{
				var arguments = new object[] { id, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditAudioWidget", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditTestWidget(string id, string content)
			{
				var arguments = new object[] { id, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditTestWidget", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditTableWidget(string id, string content)
			{
				var arguments = new object[] { id, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditTableWidget", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteWidget(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteWidget", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SortWidget(string id, string sort)
			{
				var arguments = new object[] { id, sort };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SortWidget", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditFileWidget(string id, StreamPart file)
			{
				// File widgets replace content with a StreamPart instead of a string, so this
				// request carries a stream and not text.
				var arguments = new object[] { id, file };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditFileWidget", new Type[] { typeof(string), typeof(StreamPart) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditImageWidget(string id, StreamPart image)
			{
				// Same shape as EditFileWidget; only the method name differs, and that name
				// selects the interface method and its route.
				var arguments = new object[] { id, image };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditImageWidget", new Type[] { typeof(string), typeof(StreamPart) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateTextWidget(string id, int sort, string content)
			{
				// sort is an int placed between two strings. Its position in both arrays (index 1)
				// must stay aligned with the interface declaration.
				var arguments = new object[] { id, sort, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateTextWidget", new Type[] { typeof(string), typeof(int), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateVideoWidget(string id, int sort, string content)
			{
				var arguments = new object[] { id, sort, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateVideoWidget", new Type[] { typeof(string), typeof(int), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateAudioWidget(string id, int sort, string content)
			{
				var arguments = new object[] { id, sort, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateAudioWidget", new Type[] { typeof(string), typeof(int), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateTestWidget(string id, int sort, string content)
			{
				var arguments = new object[] { id, sort, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateTestWidget", new Type[] { typeof(string), typeof(int), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateTableWidget(string id, int sort, string content)
			{
				var arguments = new object[] { id, sort, content };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateTableWidget", new Type[] { typeof(string), typeof(int), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateFileWidget(string id, int sort, StreamPart file)
			{
				// The file is the third argument here, after the int sort, while EditFileWidget
				// takes it second. The Type arrays reflect these different positions.
				var arguments = new object[] { id, sort, file };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateFileWidget", new Type[] { typeof(string), typeof(int), typeof(StreamPart) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateImageWidget(string id, int sort, StreamPart image)
			{
				var arguments = new object[] { id, sort, image };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateImageWidget", new Type[] { typeof(string), typeof(int), typeof(StreamPart) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SortLesson(int id, int sort)
			{
				// Two-int SortLesson overload: (id, sort) only, with no category.
				var arguments = new object[] { id, sort };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SortLesson", new Type[] { typeof(int), typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SortLesson(int category_id, int id, int sort)
			{
				// Three-int overload with category_id first. The builder tells it apart from the
				// two-int version by the length of the Type array, so SortLesson(3, 7, 2) binds
				// category_id = 3, id = 7, sort = 2.
				var arguments = new object[] { category_id, id, sort };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SortLesson", new Type[] { typeof(int), typeof(int), typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SortSection(int id, int sort)
			{
				// Mirrors the two-int SortLesson but targets sections through its own method name.
				var arguments = new object[] { id, sort };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SortSection", new Type[] { typeof(int), typeof(int) } )(Client, arguments));
			}
		}
		
		/// <summary>
		/// Client for the documents interface, which has a single operation. It is built the same
		/// way as the other clients: a stored client and builder, with one request function per
		/// call.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[global::bravirixRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private class bravirixRestApiIDocumentsApi : global::bravirix.Rest.Api.IDocumentsApi
		{
			private readonly IRequestBuilder requestBuilder;

			public HttpClient Client { get; }
			/// <summary>
			/// Same construction as the other clients. Nothing is shared between instances except
			/// what the caller chooses to pass in.
			/// </summary>
			public bravirixRestApiIDocumentsApi(HttpClient client, IRequestBuilder requestBuilder)
			{
				Client = client;
				this.requestBuilder = requestBuilder;
			}

			/// <inheritdoc />
			public Task<string> ViewDocument(string id, string language)
			{
				// id and language are both strings, so their order in the array decides which
				// value binds to which parameter; swapping them would send the language as the id.
				var arguments = new object[] { id, language };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ViewDocument", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}
		}
		
		/// <summary>
		/// Client for login, registration, profile and password flows. The multi-step flows are
		/// split into Pass1 and Pass2 methods that hold no state between them. Any link between the
		/// steps, such as a code, must be carried by the caller in the arguments.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[global::bravirixRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private class bravirixRestApiIAccountApi : global::bravirix.Rest.Api.IAccountApi
		{
			private readonly IRequestBuilder requestBuilder;

			public HttpClient Client { get; }
			/// <summary>
			/// Stores the client used for every account request. Whatever authentication the client
			/// carries, for example default headers, is applied by the client itself and not by
			/// this class.
			/// </summary>
			public bravirixRestApiIAccountApi(HttpClient client, IRequestBuilder requestBuilder)
			{
				Client = client;
				this.requestBuilder = requestBuilder;
			}

			/// <inheritdoc />
			public Task<string> Login(string phone_or_mail, string password, string device)
			{
				// The password goes into the arguments array as a plain string alongside the login
				// and device values. How it reaches the wire depends on the interface method's
				// attributes.
				var arguments = new object[] { phone_or_mail, password, device };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Login", new Type[] { typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Profile()
			{
				// Parameterless calls still pass an empty object array and an empty Type array.
				// The empty Type array is what selects the zero-parameter Profile signature.
				var arguments = new object[] {  };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Profile", new Type[] {  } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> RegistrationPass1(string phone_or_mail, string name, string device, string language)
			{
				// First registration step. This method keeps nothing from the call, so
				// RegistrationPass2 needs the same phone_or_mail again from the caller.
				var arguments = new object[] { phone_or_mail, name, device, language };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("RegistrationPass1", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> RegistrationPass2(string phone_or_mail, string code, string password, string device, string language)
			{
				// Second step: code is the value the caller obtained after step one. This code
				// does not check that RegistrationPass1 ran first; that order rests with the
				// caller and the server.
				var arguments = new object[] { phone_or_mail, code, password, device, language };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("RegistrationPass2", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> ChangeLoginPass1(string phone_or_mail)
			{
				var arguments = new object[] { phone_or_mail };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ChangeLoginPass1", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> ChangeLoginPass2(string phone_or_mail, string code)
			{
				// Pairs with ChangeLoginPass1 in the same way the registration steps do: the
				// caller must repeat phone_or_mail and add the received code.
				var arguments = new object[] { phone_or_mail, code };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ChangeLoginPass2", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdateProfile(string name, string birth_date, int sex, string password)
			{
				// sex is the one int among four values, at index 2. birth_date stays a string, so
				// any date formatting is done by the caller.
				var arguments = new object[] { name, birth_date, sex, password };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateProfile", new Type[] { typeof(string), typeof(string), typeof(int), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdateDesign(string design)
			{
				var arguments = new object[] { design };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateDesign", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdateLanguage(string language)
			{
				var arguments = new object[] { language };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateLanguage", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdatePhotoRaw(StreamPart photo)
			{
				// The only parameter is a StreamPart, so the Type array has a single StreamPart
				// entry for this upload.
				var arguments = new object[] { photo };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdatePhotoRaw", new Type[] { typeof(StreamPart) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeletePhoto()
			{
				var arguments = new object[] {  };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeletePhoto", new Type[] {  } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Logout()
			{
				// Logout, DeletePhoto and DeleteUser all take no arguments. What identifies the
				// user must therefore come from the client's configuration or from interface
				// attributes, not from these arrays.
				var arguments = new object[] {  };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Logout", new Type[] {  } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteUser()
			{
				var arguments = new object[] {  };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteUser", new Type[] {  } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> ForgotPass1(string phone_or_mail)
			{
				var arguments = new object[] { phone_or_mail };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ForgotPass1", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> ForgotPass2(string phone_or_mail, string code, string password, string device)
			{
				// Completes password reset with the code from ForgotPass1. As with registration,
				// no state links the two calls here.
				var arguments = new object[] { phone_or_mail, code, password, device };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ForgotPass2", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SendPushToken(string pushtoken)
			{
				// The push token is forwarded as given. An empty or null string is passed through
				// without any check in this method.
				var arguments = new object[] { pushtoken };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SendPushToken", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Awaiting(string phone)
			{
				var arguments = new object[] { phone };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Awaiting", new Type[] { typeof(string) } )(Client, arguments));
			}
		}
		
		/// <summary>
		/// Client for course messaging: sending, reading and deleting messages and dialogs.
		/// SendMessage is the only method here whose arguments include a collection.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[global::bravirixRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private class bravirixRestApiIMessengerApi : global::bravirix.Rest.Api.IMessengerApi
		{
			private readonly IRequestBuilder requestBuilder;

			public HttpClient Client { get; }
			public bravirixRestApiIMessengerApi(HttpClient client, IRequestBuilder requestBuilder)
			{
				Client = client;
				this.requestBuilder = requestBuilder;
			}

			/// <inheritdoc />
			public Task<string> SendMessage(string course_id, string user_id, string text, IEnumerable<StreamPart> attachments)
			{
				// attachments is an IEnumerable<StreamPart> holding zero or more file parts sent
				// with the message. The collection is placed in the array as one element, not
				// spread into separate entries.
				var arguments = new object[] { course_id, user_id, text, attachments };
				// The Type array names the declared type IEnumerable<StreamPart>, not the runtime
				// type, so a List<StreamPart> or an array passed by the caller still matches this
				// signature.
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SendMessage", new Type[] { typeof(string), typeof(string), typeof(string), typeof(IEnumerable<StreamPart>) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Dialog(string course_id, string user_id, string offset, string limit, string search)
			{
				// Paging values offset and limit are strings here, so the caller formats them; for
				// example, offset "20" with limit "20" asks for the second page of twenty.
				var arguments = new object[] { course_id, user_id, offset, limit, search };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Dialog", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> ListOfDialogues(string course_id, string offset, string limit, string search)
			{
				var arguments = new object[] { course_id, offset, limit, search };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ListOfDialogues", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteMessage(string id, string for_all)
			{
				// for_all is a string, not a bool, so the caller decides its textual form.
				var arguments = new object[] { id, for_all };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteMessage", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteDialog(string id, string user_id)
			{
				var arguments = new object[] { id, user_id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteDialog", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}
		}
		
		/// <summary>
		/// Client for course listing, editing, search, payments and certificates. SearchCourses and
		/// Payments are overloaded, and the parameter Type arrays choose between them.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[global::bravirixRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private class bravirixRestApiICoursesApi : global::bravirix.Rest.Api.ICoursesApi
		{
			private readonly IRequestBuilder requestBuilder;

			public HttpClient Client { get; }
			public bravirixRestApiICoursesApi(HttpClient client, IRequestBuilder requestBuilder)
			{
				Client = client;
				this.requestBuilder = requestBuilder;
			}

			/// <inheritdoc />
			public Task<string> Courses()
			{
				// Courses and NewCoursesList both use empty arrays, so only the method name tells
				// them apart.
				var arguments = new object[] {  };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Courses", new Type[] {  } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> NewCoursesList()
			{
				var arguments = new object[] {  };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("NewCoursesList", new Type[] {  } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> View(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("View", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Create(string title, StreamPart image)
			{
				// Course creation sends the title with a StreamPart image in one request.
				var arguments = new object[] { title, image };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Create", new Type[] { typeof(string), typeof(StreamPart) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Delete(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Delete", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Clear(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Clear", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteImage(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteImage", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Edit(string id, string title, string description, string status, StreamPart image, string period, string price, string access, string password)
			{
				// Nine arguments, with the StreamPart image at index 4 between the string status
				// and period. Every other slot is a string, so any reordering must be copied
				// exactly into the Type array.
				var arguments = new object[] { id, title, description, status, image, period, price, access, password };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Edit", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(StreamPart), typeof(string), typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdateImageRaw(string id, StreamPart image)
			{
				// Sends only an image for an existing course, unlike Edit, which carries the image
				// along with all the text fields.
				var arguments = new object[] { id, image };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateImageRaw", new Type[] { typeof(string), typeof(StreamPart) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Leave(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Leave", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UpdateTeacher(string id, string teacher_id, string teacher_description)
			{
				var arguments = new object[] { id, teacher_id, teacher_description };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UpdateTeacher", new Type[] { typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditDesign(string id, string design, string no_logo)
			{
				var arguments = new object[] { id, design, no_logo };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditDesign", new Type[] { typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SearchCourses(string name, int teacher_id)
			{
				// Overload with an int teacher_id; its two-entry Type array keeps it apart from
				// the name-only SearchCourses below.
				var arguments = new object[] { name, teacher_id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SearchCourses", new Type[] { typeof(string), typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SearchCourses(string name)
			{
				// Name-only search. It resolves to a different interface method than the (string,
				// int) overload even though the name passed to the builder is the same.
				var arguments = new object[] { name };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SearchCourses", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SendRequest(string id, string password)
			{
				var arguments = new object[] { id, password };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SendRequest", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Payments(int course_id, long date_from, long date_to)
			{
				// date_from and date_to are longs and are boxed as long. The typeof(long) entries
				// must stay long, because int would fail to match this overload.
				var arguments = new object[] { course_id, date_from, date_to };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Payments", new Type[] { typeof(int), typeof(long), typeof(long) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Payments(int course_id)
			{
				// The single-int Payments overload has no date range; the one-entry Type array
				// selects it.
				var arguments = new object[] { course_id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Payments", new Type[] { typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SubscriptionPayment(string course_id, string on)
			{
				var arguments = new object[] { course_id, on };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SubscriptionPayment", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Payout(int course_id, double sum)
			{
				// sum is a double boxed into the array, so Payout(3, 150.5) binds course_id = 3
				// and sum = 150.5.
				var arguments = new object[] { course_id, sum };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Payout", new Type[] { typeof(int), typeof(double) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> PayCourse(int course_id, int period)
			{
				var arguments = new object[] { course_id, period };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PayCourse", new Type[] { typeof(int), typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> PayLesson(int page_id)
			{
				// Takes a page_id as int rather than a lesson id, matching the interface parameter
				// name.
				var arguments = new object[] { page_id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("PayLesson", new Type[] { typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> TopUpBalance(int course_id, double sum)
			{
				// Same (int, double) shape as Payout. The method name alone routes this call to
				// its own endpoint.
				var arguments = new object[] { course_id, sum };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("TopUpBalance", new Type[] { typeof(int), typeof(double) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> ChangeCardNumber(string id, string card)
			{
				var arguments = new object[] { id, card };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ChangeCardNumber", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> Certificate(string course_id)
			{
				var arguments = new object[] { course_id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("Certificate", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CertificateByCode(string code)
			{
				// Looks a certificate up by code alone, with no course id, unlike Certificate
				// above.
				var arguments = new object[] { code };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CertificateByCode", new Type[] { typeof(string) } )(Client, arguments));
			}
		}
		
		/// <summary>
		/// Client for course member listing and role changes.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[global::bravirixRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private class bravirixRestApiIStudentApi : global::bravirix.Rest.Api.IStudentApi
		{
			private readonly IRequestBuilder requestBuilder;

			public HttpClient Client { get; }
			public bravirixRestApiIStudentApi(HttpClient client, IRequestBuilder requestBuilder)
			{
				Client = client;
				this.requestBuilder = requestBuilder;
			}

			/// <inheritdoc />
			public Task<string> StudentsList(string id, string individual, int admin, int paid, string limit, string offset, string search)
			{
				// A mix of strings and ints: admin and paid are ints at indexes 2 and 3, while
				// limit and offset are strings. Each typeof must track the type in its slot.
				var arguments = new object[] { id, individual, admin, paid, limit, offset, search };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("StudentsList", new Type[] { typeof(string), typeof(string), typeof(int), typeof(int), typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> SetRole(string user_id, string course_id, string role)
			{
				// All three values are strings, so their order in the array alone ensures that
				// user_id, course_id and role reach the right parameters.
				var arguments = new object[] { user_id, course_id, role };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("SetRole", new Type[] { typeof(string), typeof(string), typeof(string) } )(Client, arguments));
			}
		}
		
		/// <summary>
		/// Client for user notifications and course mailings. The mailing methods carry the most
		/// parameters in this class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		[System.Diagnostics.DebuggerNonUserCode]
		[global::bravirixRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private class bravirixRestApiINotificationApi : global::bravirix.Rest.Api.INotificationApi
		{
			private readonly IRequestBuilder requestBuilder;

			public HttpClient Client { get; }
			public bravirixRestApiINotificationApi(HttpClient client, IRequestBuilder requestBuilder)
			{
				Client = client;
				this.requestBuilder = requestBuilder;
			}

			/// <inheritdoc />
			public Task<string> ListOfNotifications(string limit, string offset)
			{
				// limit and offset are strings here, while UserMailingList takes them as ints. The
				// two Type arrays therefore differ for values that look alike.
				var arguments = new object[] { limit, offset };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("ListOfNotifications", new Type[] { typeof(string), typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> DeleteNotification(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("DeleteNotification", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> EditMailing(int id, int course_id, string title, string topic, string text, int trigger, string delay, int status)
			{
				// EditMailing takes the same seven values as CreateMailing, plus a leading int id,
				// so every index after 0 is shifted by one compared with CreateMailing.
				var arguments = new object[] { id, course_id, title, topic, text, trigger, delay, status };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("EditMailing", new Type[] { typeof(int), typeof(int), typeof(string), typeof(string), typeof(string), typeof(int), typeof(string), typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> CreateMailing(int course_id, string title, string topic, string text, int trigger, string delay, int status)
			{
				// Seven arguments, with ints at indexes 0, 4 and 6 (course_id, trigger, status).
				// delay stays a string between two ints.
				var arguments = new object[] { course_id, title, topic, text, trigger, delay, status };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateMailing", new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(int), typeof(string), typeof(int) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> MailingDelete(string id)
			{
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MailingDelete", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> MailingTest(string id)
			{
				// MailingTest takes the same single string id as MailingDelete; only the name
				// passed to the builder decides which request is sent.
				var arguments = new object[] { id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MailingTest", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> MailingList(string course_id)
			{
				var arguments = new object[] { course_id };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("MailingList", new Type[] { typeof(string) } )(Client, arguments));
			}

			/// <inheritdoc />
			public Task<string> UserMailingList(int limit, int offset)
			{
				// Both paging values are boxed ints. For example, UserMailingList(10, 0) asks for
				// the first ten entries, with limit = 10 and offset = 0.
				var arguments = new object[] { limit, offset };
				return ((Task<string>)requestBuilder.BuildRestResultFuncForMethod("UserMailingList", new Type[] { typeof(int), typeof(int) } )(Client, arguments));
			}
		}
	}
}
