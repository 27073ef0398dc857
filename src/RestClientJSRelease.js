// Client library of the JavaScript proxies that base.WebRestExplorer generates (RenderClass).
// Served as an embedded resource through WebResource.axd; WebRestClient.RegisterJSClient adds it
// to a page.
var webRestExplorer = {
    // A response whose text starts with this goes to errorHandler instead of the callback.
    errorMessageStartsWith: "",
    errorHandler: null,
    currentPosition: { x: 0, y: 0 },

    // Creates the objects of a dotted namespace such as "A.B.C" that do not exist yet.
    registerNS: function (name) {
        var scope = window;
        var parts = name.split(".");
        for (var i = 0; i < parts.length; i++) {
            if (typeof scope[parts[i]] === "undefined" || scope[parts[i]] === null) {
                scope[parts[i]] = {};
            }
            scope = scope[parts[i]];
        }
        return scope;
    },

    // Requests url asynchronously and hands the response text, with extraParams, to callback.
    getDataFromServer: function (url, callback, extraParams) {
        var request = new XMLHttpRequest();
        request.open("GET", url, true);
        request.onreadystatechange = function () {
            if (request.readyState !== 4) {
                return;
            }
            var data = request.responseText;
            if (webRestExplorer.errorMessageStartsWith.length > 0 &&
                data.indexOf(webRestExplorer.errorMessageStartsWith) === 0 &&
                typeof webRestExplorer.errorHandler === "function") {
                webRestExplorer.errorHandler(data, extraParams);
            } else {
                callback(data, extraParams);
            }
        };
        request.send(null);
    },

    // Used when the page gives no callback: shows the data as the BasicAlert template does.
    defaultCallback: function (data) {
        alert(data);
    },

    // Records the mouse position of the event within the page.
    calculateCurrentPosition: function (event) {
        var e = event || window.event;
        if (typeof e.pageX === "number") {
            webRestExplorer.currentPosition = { x: e.pageX, y: e.pageY };
        } else {
            webRestExplorer.currentPosition = {
                x: e.clientX + document.documentElement.scrollLeft,
                y: e.clientY + document.documentElement.scrollTop
            };
        }
    }
};
